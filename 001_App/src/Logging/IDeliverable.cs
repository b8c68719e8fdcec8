namespace Logging
{
    /// <summary>
    /// Work that a worker queue hands out. GetSource is false once the work is disabled; the queue
    /// then drops it instead of handing it out. A worker runs Execute and, while the work stays
    /// enabled and GetLength is Binary, runs it again.
    /// </summary>
    public interface IDeliverable
    {
        bool GetSource();
        App.Core.DataKind GetLength();
        void Execute();
    }
}
