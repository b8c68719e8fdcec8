// Stand-in for NGUI's UIDrawCall: only its clipping kinds, which panels keep; draws nothing.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None = 0,
        SoftClip = 3,
        ConstrainButDontClip = 4
    }
}
