/*
 * Empty message whose type key alone selects the lifecycle handler's abort path.
 */
namespace Messages
{
    public sealed class AbortRequest : Logging.MessageBase<AbortRequest>
    {
    }
}
