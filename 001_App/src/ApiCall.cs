using System.Threading;

/// <summary>
/// Handle of a request sent with a callback. Cancelling before the reply arrives makes the
/// callback get a cancelled result; after the result is handled, cancelling does nothing.
/// </summary>
public sealed class ApiCall
{
    readonly CancellationTokenSource cancellation = new CancellationTokenSource();
    int state;

    internal CancellationToken Token
    {
        get { return cancellation.Token; }
    }

    internal bool IsCancelled
    {
        get { return 2 == state; }
    }

    /// <summary>
    /// Cancels the request.
    /// </summary>
    public void B()
    {
        if (0 == Interlocked.CompareExchange(ref state, 2, 0))
            cancellation.Cancel();
    }

    internal void Complete()
    {
        Interlocked.CompareExchange(ref state, 1, 0);
    }
}
