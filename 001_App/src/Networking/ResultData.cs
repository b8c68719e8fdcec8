namespace Networking
{
    /// <summary>
    /// Result a native request client hands to its callbacks.
    /// </summary>
    public sealed class ResultData
    {
    }
}
