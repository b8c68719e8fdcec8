/*
 * Empty message whose type key alone triggers the reset handler.
 */
namespace Messages
{
    public sealed class ResetStateRequest : Logging.MessageBase<ResetStateRequest>
    {
    }
}
