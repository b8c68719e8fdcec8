// Stand-in for NGUI's UIButton: keeps its state sprites' names and its click list, which an
// OnClick message runs with UIButton.current set; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    /// <summary>The button whose click is being handled, only while its onClick list runs.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    private void OnClick()
    {
        if (current != null || !enabled) return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
