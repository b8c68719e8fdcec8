/*
 * Resets the store session on request. It first flushes without processing pending work, which
 * stops the dispatcher and drops four subscriptions, and then queues a Stopped-then-Started
 * delivery through Reset. Failures are rethrown as StoreException.
 */
using ResetStateRequest = Messages.ResetStateRequest;

namespace Handlers
{
    internal sealed class ResetStateHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public ResetStateHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            try
            {
                if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<ResetStateRequest>.Key)
                {
                    session.Flush(false);
                    session.Reset(0L);
                }
            }
            catch (System.Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.ResetStateFailed()) + ex.Message, ex);
            }
        }
    }
}
