// Stand-in for the maker's UIFontDescription (an NGUI helper): names the atlas and sprite a bitmap
// font is drawn from.
using UnityEngine;

public class UIFontDescription : MonoBehaviour
{
    public string AtlasName;
    public string SpriteName;
}
