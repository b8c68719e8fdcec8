namespace Logging
{
    /// <summary>
    /// Receives the notifications delivered to it.
    /// </summary>
    public interface INotificationRouter
    {
        void A(App.Threading.IMessage message);
    }
}
