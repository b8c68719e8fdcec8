namespace App.Threading
{
    /// <summary>
    /// A message routed by its key: notifications go to the observers registered for the key,
    /// requests to the handlers registered for it.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// The routing key, EventKey&lt;T&gt;.Key of the message's own type.
        /// </summary>
        string GetKey();
    }
}
