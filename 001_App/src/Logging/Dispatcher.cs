using App.Threading;

namespace Logging
{
    /// <summary>
    /// Sends a notification to the observers registered for its key. A, Post, Dispatch, Publish
    /// and Send are one operation under the names the callers use.
    /// </summary>
    public interface Dispatcher
    {
        void A(IMessage message);
        void Post(IMessage message);
        void Dispatch(IMessage message);
        void Publish(IMessage message);
        void Send(IMessage message);
    }
}
