using System.Threading;

/// <summary>
/// A lock that is never waited on: TryAcquire takes it when it is free and reports false while
/// it is held, and Release frees it. The holder need not be the thread that releases it.
/// </summary>
public sealed class OperationGuard
{
    private int held;

    public bool TryAcquire()
    {
        return 0 == Interlocked.CompareExchange(ref this.held, 1, 0);
    }

    public bool A()
    {
        return this.TryAcquire();
    }

    public void Release()
    {
        Interlocked.Exchange(ref this.held, 0);
    }

    public void a()
    {
        this.Release();
    }
}
