namespace Game2
{
    /// <summary>
    /// A view component that shows a window title; A sets the text.
    /// </summary>
    public interface GD
    {
        void A(string title);
    }
}
