/// <summary>
/// What the callback of a request gets: the reply, or Cancelled when the call was cancelled
/// first.
/// </summary>
public sealed class ApiResult
{
    readonly ApiCall call;
    readonly ApiResponse response;

    public readonly bool Cancelled;

    internal ApiResult(ApiCall call, ApiResponse response, bool cancelled)
    {
        this.call = call;
        this.response = response;
        Cancelled = cancelled;
    }

    /// <summary>
    /// The reply.
    /// </summary>
    public ApiResponse A()
    {
        return response;
    }

    /// <summary>
    /// Marks the result as handled, so a later cancel of the call does nothing.
    /// </summary>
    public void a()
    {
        call.Complete();
    }
}
