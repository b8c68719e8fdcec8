/*
 * Carries a flag that is passed to the store session's Flush. When true, a FlushAll notification
 * is processed first; either way, the dispatcher is stopped and the flush, apply, toggle and
 * reset-state subscriptions are removed. Failures become StoreException.
 */
namespace Messages
{
    public sealed class ToggleRequest : Logging.MessageBase<ToggleRequest>
    {
        public bool Enabled;
    }
}
namespace Handlers
{
    using ToggleRequest = Messages.ToggleRequest;
    using System;

    internal sealed class ToggleHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public ToggleHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            try
            {
                session.Flush((request as ToggleRequest).Enabled);
            }
            catch (Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.ToggleFailed()) + ex.Message, ex);
            }
        }
    }
}
