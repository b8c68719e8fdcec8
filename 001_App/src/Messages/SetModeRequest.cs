/*
 * Carries a SendStatus that the handler hands to the store session's Rollback, which flushes the
 * journal's current provider with that status only when storage is found. Rollback swallows its
 * own errors, so a StoreException here can come only from faults outside that call.
 */
namespace Messages
{
    public sealed class SetModeRequest : Logging.MessageBase<SetModeRequest>
    {
        public Archive.SendStatus Mode;
    }
}
namespace Handlers
{
    using SetModeRequest = Messages.SetModeRequest;
    using System;

    internal sealed class SetModeHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public SetModeHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            try
            {
                var update = request as SetModeRequest;
                session.Rollback(update.Mode);
            }
            catch (Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.SetModeFailed()) + ex.Message, ex);
            }
        }
    }
}
