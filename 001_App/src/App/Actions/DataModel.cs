namespace App.Actions
{
    /// <summary>
    /// Base of the view notifications. T is the message type itself, whose EventKey is the key.
    /// </summary>
    public abstract class DataModel<T> : App.Threading.IMessage
    {
        public string GetKey()
        {
            return EventKey<T>.Key;
        }
    }
}
