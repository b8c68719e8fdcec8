namespace App.Actions
{
    /// <summary>
    /// The routing key of a message type: the full name of T. BCc, Key, Name and Id are the same
    /// key under the names the callers use.
    /// </summary>
    public static class EventKey<T>
    {
        public static readonly string Key = typeof(T).FullName;
        public static readonly string BCc = Key;
        public static readonly string Name = Key;
        public static readonly string Id = Key;
    }
}
