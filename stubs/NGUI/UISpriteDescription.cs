// Stand-in for the maker's UISpriteDescription (an NGUI helper): names the atlas and sprite a
// sprite is to show.
using UnityEngine;

public class UISpriteDescription : MonoBehaviour
{
    public string AtlasName;
    public string SpriteName;
}
