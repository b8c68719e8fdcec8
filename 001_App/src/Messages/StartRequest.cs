/*
 * Empty message whose key selects the lifecycle handler's Started path.
 */
namespace Messages
{
    public sealed class StartRequest : Logging.MessageBase<StartRequest>
    {
    }
}
