namespace Hud
{
    /// <summary>
    /// The receiver of the results of one native cloud request, handed to the connection client
    /// with the request.
    /// </summary>
    public interface INativeCallback
    {
    }
}
