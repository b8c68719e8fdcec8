namespace Networking
{
    /// <summary>
    /// Channel a native connection client opens to an address.
    /// </summary>
    public sealed class Channel
    {
    }
}
