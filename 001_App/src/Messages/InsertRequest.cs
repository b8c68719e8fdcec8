/*
 * Holds a map item and a Core.Mode value, which the handler applies to the cache session's
 * tracked-items engine through ApplyAppearance. Requests of any other type are ignored because the
 * as-cast yields null. Engine failures are wrapped in a SessionException rather than a
 * StoreException.
 */
namespace Messages
{
    public sealed class InsertRequest : Logging.MessageBase<InsertRequest>
    {
        public Nodes.MapItem Target;

        public Core.Mode Options;
    }
}
namespace Handlers
{
    using InsertRequest = Messages.InsertRequest;
    using System;
    using CacheSession = Sessions.CacheSession;

    internal sealed class InsertHandler : App.Threading.CommandHandler
    {
        private readonly CacheSession session;

        public InsertHandler(CacheSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            var insert = request as InsertRequest;
            if (null != insert)
            {
                try
                {
                    session.engine.ApplyAppearance(insert.Target, insert.Options);
                }
                catch (Exception ex)
                {
                    throw new Messages.SessionException(Text2.Messages2.InsertFailed() + ex.Message, ex);
                }
            }
        }
    }
}
