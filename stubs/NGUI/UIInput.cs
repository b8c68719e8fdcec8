// Stand-in for NGUI's UIInput: keeps its text (passed character by character through onValidate)
// and shows it on its label; a change runs its onChange list with UIInput.current set. Selected
// (NGUI's camera selects the object tapped), it takes what the keyboard types, and Return submits
// it: its onSubmit list runs with UIInput.current set. It is left when something else is
// selected or it is disabled.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>Returns the character to add (0 to drop it), given the text so far and the index.</summary>
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    /// <summary>The input whose change is being handled, only while its onChange list runs.</summary>
    public static UIInput current;

    /// <summary>The input that takes the keyboard's typing, if one is selected.</summary>
    public static UIInput selection;

    public UILabel label;
    public OnValidate onValidate;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField]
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
            Run(onChange);
        }
    }

    /// <summary>Types text at the end, as the keyboard does.</summary>
    public void Insert(string typed)
    {
        value = text + typed;
    }

    /// <summary>Return on the keyboard: runs the onSubmit list.</summary>
    public void Submit()
    {
        Run(onSubmit);
    }

    private void Run(List<EventDelegate> list)
    {
        UIInput before = current;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = before;
        }
    }

    private void OnSelect(bool isSelected)
    {
        if (isSelected) selection = this;
        else if (selection == this) selection = null;
    }

    private void OnDisable()
    {
        if (selection == this) selection = null;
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
