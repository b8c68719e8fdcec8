namespace Logging
{
    /// <summary>
    /// Work that a worker queue hands out. GetSource is false once the work is disabled; the queue
    /// then drops it instead of handing it out.
    /// </summary>
    public interface IDeliverable
    {
        bool GetSource();
    }
}
