namespace Hud
{
    /// <summary>
    /// A native plugin call that is run with a localized title and message.
    /// </summary>
    public abstract class NativeListenerBase
    {
        public abstract void A(string title, string message);
    }
}
