// Stand-in for NGUI's SpringPanel: moves a panel towards a position each frame, shifting its clip
// offset the other way so the shown region stays put; draws nothing.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    /// <summary>Starts (or redirects) the spring of the object's panel.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        // Each millisecond the position closes 0.1% x strength of the remaining distance, as NGUI's
        // spring does step by step.
        int ms = Mathf.RoundToInt(Mathf.Min(Time.deltaTime, 1f) * 1000f);
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms));
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 offset = panel.clipOffset;
            offset.x -= after.x - before.x;
            offset.y -= after.y - before.y;
            panel.clipOffset = offset;
        }
    }
}
