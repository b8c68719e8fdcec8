// Stand-in for NGUI's UILabel: keeps the text and the font the code sets; draws nothing.
public class UILabel : UIWidget
{
    [UnityEngine.SerializeField]
    private string textValue = "";

    public string text
    {
        get { return textValue; }
        set { textValue = value ?? ""; }
    }

    public UIFont bitmapFont;
}
