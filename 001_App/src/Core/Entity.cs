namespace Core
{
    /// <summary>
    /// Marks the entities that rules and request handlers act on.
    /// </summary>
    public interface Entity
    {
    }
}
