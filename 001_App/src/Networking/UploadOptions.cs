namespace Networking
{
    /// <summary>
    /// Options of an upload through a native request client.
    /// </summary>
    public sealed class UploadOptions
    {
    }
}
