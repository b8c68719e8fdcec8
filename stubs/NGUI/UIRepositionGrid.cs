// Stand-in for the maker's UIRepositionGrid (a grid in the manner of NGUI's UIGrid): lays its
// active children out in cells, and destroys them on demand; draws nothing.
using System;
using UnityEngine;

public class UIRepositionGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>Cells per row (or column); 0 puts them all on one line.</summary>
    public int maxPerLine;

    /// <summary>Puts the active children in the cells, in child order, leaving their depth (z).</summary>
    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }

    /// <summary>Repositions, then calls onFinished.</summary>
    public void Reposition(Action onFinished)
    {
        Reposition();
        if (onFinished != null) onFinished();
    }

    /// <summary>Takes every child out of the grid and destroys it.</summary>
    public void DestroyChildren()
    {
        foreach (Transform t in transform)
        {
            t.parent = null;
            UnityEngine.Object.Destroy(t.gameObject);
        }
    }
}
