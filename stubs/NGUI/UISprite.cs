// Stand-in for NGUI's UISprite: keeps the atlas, the sprite's name and the fill amount the code
// sets; draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    [SerializeField]
    private float fill = 1f;

    /// <summary>The filled part of the sprite, 0 to 1.</summary>
    public float fillAmount
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }

    /// <summary>Takes the size of the sprite in its atlas, padding included.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sprite = atlas != null ? atlas.GetSprite(spriteName) : null;
        if (sprite == null) return;
        width = Mathf.RoundToInt((sprite.width + sprite.paddingLeft + sprite.paddingRight) * atlas.pixelSize);
        height = Mathf.RoundToInt((sprite.height + sprite.paddingTop + sprite.paddingBottom) * atlas.pixelSize);
    }
}
