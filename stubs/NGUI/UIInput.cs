// Stand-in for NGUI's UIInput: keeps its text (passed character by character through onValidate)
// and shows it on its label; a change runs its onChange list with UIInput.current set. Takes no
// typing.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>Returns the character to add (0 to drop it), given the text so far and the index.</summary>
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    /// <summary>The input whose change is being handled, only while its onChange list runs.</summary>
    public static UIInput current;

    public UILabel label;
    public OnValidate onValidate;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string text = "";

    public string value
    {
        get { return text; }
        set
        {
            string validated = Validate(value);
            if (text == validated) return;
            text = validated;
            if (label != null) label.text = text;
            UIInput before = current;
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

    private string Validate(string val)
    {
        if (string.IsNullOrEmpty(val)) return "";
        if (onValidate == null) return val;
        StringBuilder sb = new StringBuilder(val.Length);
        foreach (char c in val)
        {
            char kept = onValidate(sb.ToString(), sb.Length, c);
            if (kept != 0) sb.Append(kept);
        }
        return sb.ToString();
    }
}
