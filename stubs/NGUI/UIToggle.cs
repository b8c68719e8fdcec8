// Stand-in for NGUI's UIToggle: keeps its checked state, which a tap switches (one of a group
// is on); a change runs its onChange list with UIToggle.current set; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose change is being handled, only while its onChange list runs.</summary>
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>Toggles of one group other than 0 are radio buttons: one of them is on.</summary>
    public int group;

    [SerializeField]
    private bool state;

    public bool value
    {
        get { return state; }
        set
        {
            if (state == value) return;
            state = value;
            if (value && group != 0)
                foreach (UIToggle other in Object.FindObjectsOfType(typeof(UIToggle)))
                    if (other != this && other.group == group) other.value = false;
            UIToggle before = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = before;
            }
        }
    }

    /// <summary>A tap switches it; a radio button that is on stays on.</summary>
    private void OnClick()
    {
        if (enabled && (group == 0 || !state)) value = !state;
    }
}
