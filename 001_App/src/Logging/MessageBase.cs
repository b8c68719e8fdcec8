namespace Logging
{
    /// <summary>
    /// Base of the requests sent to command handlers. T is the request type itself, whose
    /// EventKey is the key.
    /// </summary>
    public abstract class MessageBase<T> : App.Threading.IRequest
    {
        public string GetKey()
        {
            return App.Actions.EventKey<T>.Key;
        }
    }
}
