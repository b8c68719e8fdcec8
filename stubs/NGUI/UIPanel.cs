// Stand-in for NGUI's UIPanel: keeps the depth and the clip region (base region plus offset) the
// code sets and reads; draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    /// <summary>The clip region before the offset: centre x, y, then width and height.</summary>
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);

    public Vector2 clipOffset;

    public GameObject cachedGameObject { get { return gameObject; } }

    public Transform cachedTransform { get { return transform; } }

    /// <summary>The region the panel shows, in its local space: centre x, y, width, height. A panel
    /// without clipping shows the screen.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (clipping == UIDrawCall.Clipping.None) return new Vector4(0f, 0f, Screen.width, Screen.height);
            return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
        }
    }

    /// <summary>The corners of the shown region in world space (bottom-left, top-left, top-right,
    /// bottom-right).</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, x1 = r.x + r.z * 0.5f, y0 = r.y - r.w * 0.5f, y1 = r.y + r.w * 0.5f;
            return new Vector3[]
            {
                transform.TransformPoint(new Vector3(x0, y0, 0f)),
                transform.TransformPoint(new Vector3(x0, y1, 0f)),
                transform.TransformPoint(new Vector3(x1, y1, 0f)),
                transform.TransformPoint(new Vector3(x1, y0, 0f))
            };
        }
    }

    /// <summary>NGUI rebuilds its draw calls here; nothing is drawn, so there is nothing to rebuild.</summary>
    public void Refresh()
    {
    }
}
