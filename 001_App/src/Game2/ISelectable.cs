namespace Game2
{
    /// <summary>
    /// A pooled object; B resets it before it goes back to its pool.
    /// </summary>
    public interface ISelectable
    {
        void B();
    }
}
