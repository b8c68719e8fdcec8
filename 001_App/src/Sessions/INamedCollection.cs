namespace Sessions
{
    /// <summary>
    /// A data table of an owner's keyed collection.
    /// </summary>
    public interface INamedCollection : Core.IResourceInfo
    {
    }
}
