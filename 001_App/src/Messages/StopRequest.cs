/*
 * Empty message whose key selects the lifecycle handler's Stopped path.
 */
namespace Messages
{
    public sealed class StopRequest : Logging.MessageBase<StopRequest>
    {
    }
}
