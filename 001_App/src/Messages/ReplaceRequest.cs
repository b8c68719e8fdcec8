/*
 * Holds a map item and a Core.ErrorCode value that the handler passes to the tracked-items
 * engine's ApplyStyle on the cache session. Messages that are not a ReplaceRequest fall through
 * the null check untouched. Engine failures are wrapped in a SessionException with the
 * replace-failed text prefixed.
 */
namespace Messages
{
    public sealed class ReplaceRequest : Logging.MessageBase<ReplaceRequest>
    {
        public Nodes.MapItem Target;

        public Core.ErrorCode Options;
    }
}
namespace Handlers
{
    using ReplaceRequest = Messages.ReplaceRequest;
    using System;
    using CacheSession = Sessions.CacheSession;

    internal sealed class ReplaceHandler : App.Threading.CommandHandler
    {
        private readonly CacheSession session;

        public ReplaceHandler(CacheSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            var replace = request as ReplaceRequest;
            if (null != replace)
            {
                try
                {
                    session.engine.ApplyStyle(replace.Target, replace.Options);
                }
                catch (Exception ex)
                {
                    throw new Messages.SessionException(Text2.Messages2.ReplaceFailed() + ex.Message, ex);
                }
            }
        }
    }
}
