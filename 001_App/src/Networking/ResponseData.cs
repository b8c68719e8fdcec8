namespace Networking
{
    /// <summary>
    /// Reply a native connection client hands to its response handler.
    /// </summary>
    public sealed class ResponseData
    {
    }
}
