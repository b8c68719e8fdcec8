namespace Core
{
    /// <summary>
    /// Marks the payloads that travel with events and rule requests.
    /// </summary>
    public interface Context
    {
    }
}
