// Stand-in for NGUI's UIScrollView: moves its contents by moving itself and shifting its panel's
// clip offset the other way, and keeps them within the panel; draws nothing.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted
    }

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public Vector3 currentMomentum = Vector3.zero;

    /// <summary>The panel on the same object.</summary>
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    /// <summary>Moves the contents by the amount while the panel's region stays where it is.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        UIPanel p = panel;
        if (p == null) return;
        Vector2 offset = p.clipOffset;
        offset.x -= relative.x;
        offset.y -= relative.y;
        p.clipOffset = offset;
    }

    /// <summary>Puts the contents' top-left corner at the panel region's top-left corner.</summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        currentMomentum = Vector3.zero;
        if (p == null || !HasContents()) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false);
        Vector4 clip = p.finalClipRegion;
        Vector3 move = Vector3.zero;
        if (canMoveHorizontally) move.x = (clip.x - clip.z * 0.5f) - b.min.x;
        if (canMoveVertically) move.y = (clip.y + clip.w * 0.5f) - b.max.y;
        MoveRelative(move);
    }

    /// <summary>Moves the contents back inside the panel's region along the axes it moves on:
    /// at once, or with a spring. Returns whether they had to move.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null || !HasContents()) return false;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false);
        Vector4 clip = p.finalClipRegion;
        Vector3 constraint = new Vector3(
            canMoveHorizontally ? Constrain(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f) : 0f,
            canMoveVertically ? Constrain(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f) : 0f,
            0f);
        if (constraint.sqrMagnitude <= 0.1f) return false;
        if (instant) MoveRelative(constraint);
        else SpringPanel.Begin(gameObject, transform.localPosition + constraint, 8f);
        currentMomentum = Vector3.zero;
        return true;
    }

    /// <summary>The shift that brings the span [min, max] inside [areaMin, areaMax]; a span longer
    /// than the area is brought to cover it.</summary>
    private static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        float extra = (max - min) - (areaMax - areaMin);
        if (extra > 0f)
        {
            areaMin -= extra;
            areaMax += extra;
        }
        float offset = 0f;
        if (min < areaMin) offset += areaMin - min;
        if (max > areaMax) offset -= max - areaMax;
        return offset;
    }

    private bool HasContents()
    {
        return GetComponentsInChildren<UIWidget>().Length > 0;
    }
}
