// Stand-in for the maker's UIAdvancedAnchor (an NGUI anchor): the code only looks for its presence;
// nothing is laid out.
using UnityEngine;

public class UIAdvancedAnchor : MonoBehaviour
{
}
