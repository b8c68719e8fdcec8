using System.Collections.Generic;

/// <summary>
/// Request settings with a timeout that callers raise as retries back off. Headers added here go
/// out with every request of the transports that use this policy.
/// </summary>
public sealed class TimedRetryPolicy : IRequestTransport
{
    readonly Dictionary<string, string> headers = new Dictionary<string, string>();
    volatile int timeout;

    public TimedRetryPolicy(int timeout)
    {
        this.timeout = timeout;
    }

    public IDictionary<string, string> Headers()
    {
        return headers;
    }

    /// <summary>
    /// Same as Headers.
    /// </summary>
    public IDictionary<string, string> a()
    {
        return headers;
    }

    /// <summary>
    /// The timeout in milliseconds.
    /// </summary>
    public int A()
    {
        return timeout;
    }

    public void A(int value)
    {
        timeout = value;
    }
}
