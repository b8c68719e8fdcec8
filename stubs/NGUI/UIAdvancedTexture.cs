// Stand-in for the maker's UIAdvancedTexture (a texture widget built on NGUI's UIWidget): keeps the
// texture, the material and the sprite whose size it takes; draws nothing.
public class UIAdvancedTexture : UIWidget
{
    /// <summary>When set, the texture takes this sprite's size instead of its own.</summary>
    public UISprite ReferenceSprite;

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (ReferenceSprite != null)
        {
            width = ReferenceSprite.width;
            height = ReferenceSprite.height;
        }
        else if (mainTexture != null)
        {
            width = mainTexture.width;
            height = mainTexture.height;
        }
    }
}
