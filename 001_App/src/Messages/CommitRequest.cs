/*
 * Empty message whose type key alone triggers the commit handler.
 */
namespace Messages
{
    public sealed class CommitRequest : Logging.MessageBase<CommitRequest>
    {
    }
}
