// Stand-in for NGUI's UIProgressBar: keeps its value, 0 to 1; draws nothing.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField]
    private float current = 1f;

    public float value
    {
        get { return current; }
        set { current = Mathf.Clamp01(value); }
    }
}
