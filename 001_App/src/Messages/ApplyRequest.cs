/*
 * Pairs a request that carries a NotifyKind with a handler that passes that kind to the store
 * session's Process step. Values from 32768 up reset the dispatcher's count, lower values are
 * accumulated, and an open dispatcher is then woken.
 */
namespace Messages
{
    public sealed class ApplyRequest : Logging.MessageBase<ApplyRequest>
    {
        public NotifyKind Mode;
    }
}
namespace Handlers
{
    using ApplyRequest = Messages.ApplyRequest;
    using System;

    internal sealed class ApplyHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public ApplyHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            try
            {
                var apply = request as ApplyRequest;
                session.Process(apply.Mode);
            }
            catch (Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.ApplyFailed()) + ex.Message, ex);
            }
        }
    }
}
