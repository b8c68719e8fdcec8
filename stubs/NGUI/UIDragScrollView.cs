// Stand-in for NGUI's UIDragScrollView: keeps the scroll view that dragging the object would move;
// takes no input.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
