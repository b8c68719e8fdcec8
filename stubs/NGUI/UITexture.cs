// Stand-in for NGUI's UITexture: keeps the texture and material the code sets; draws nothing.
public class UITexture : UIWidget
{
    /// <summary>Takes the size of the texture.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mainTexture == null) return;
        width = mainTexture.width;
        height = mainTexture.height;
    }
}
