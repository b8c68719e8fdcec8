// Stand-in for NGUI's UIWidget: the base of the widgets, keeping its colour, size, depth,
// material and texture; draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;

    [field: SerializeField]
    public virtual Material material { get; set; }

    [field: SerializeField]
    public virtual Texture mainTexture { get; set; }

    /// <summary>The panel that holds the widget: the nearest UIPanel on it or above it.</summary>
    public UIPanel panel
    {
        get { return NGUITools.FindInParents<UIPanel>(gameObject); }
    }

    /// <summary>Snaps the position to whole pixels; the widget kinds also fit their size to their
    /// image.</summary>
    public virtual void MakePixelPerfect()
    {
        transform.localPosition = NGUITools.Round(transform.localPosition);
    }

    /// <summary>The four corners, centred on the widget's position, in world space (bottom-left,
    /// top-left, top-right, bottom-right).</summary>
    internal Vector3[] WorldCorners()
    {
        float x = width * 0.5f, y = height * 0.5f;
        return new Vector3[]
        {
            transform.TransformPoint(new Vector3(-x, -y, 0f)),
            transform.TransformPoint(new Vector3(-x, y, 0f)),
            transform.TransformPoint(new Vector3(x, y, 0f)),
            transform.TransformPoint(new Vector3(x, -y, 0f))
        };
    }
}
