namespace Networking
{
    /// <summary>
    /// Packet read from a native packet stream.
    /// </summary>
    public sealed class Packet
    {
    }
}
