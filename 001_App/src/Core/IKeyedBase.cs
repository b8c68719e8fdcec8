namespace Core
{
    /// <summary>
    /// Marks the keyed collections that own tables and stores (Sessions.ItemWrapper&lt;TAgent&gt;).
    /// </summary>
    public interface IKeyedBase
    {
    }
}
