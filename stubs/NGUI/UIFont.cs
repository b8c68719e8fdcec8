// Stand-in for NGUI's UIFont: keeps the atlas and the sprite the font's glyphs are drawn from, or
// whether it is a dynamic font; draws nothing.
using UnityEngine;

public class UIFont : MonoBehaviour
{
    public UIAtlas atlas;
    public string spriteName;

    /// <summary>Whether the font is a dynamic (TrueType) one rather than drawn from an atlas.</summary>
    public bool isDynamic;
}
