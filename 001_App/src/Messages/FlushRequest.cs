/*
 * A flush request, enabled by default, makes the handler push a FlushAll notification through the
 * store session. When Enabled is false it still does so if the dispatcher has pending work; for
 * example, Enabled false with PendingCount 0 does nothing.
 */
namespace Messages
{
    public sealed class FlushRequest : Logging.MessageBase<FlushRequest>
    {
        public bool Enabled = true;
    }
}
namespace Handlers
{
    using FlushRequest = Messages.FlushRequest;

    internal sealed class FlushHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public FlushHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            if (((request as FlushRequest)).Enabled || 0 < session.PendingCount)
            {
                try
                {
                    session.Process(Messages.NotifyKind.FlushAll);
                }
                catch (System.Exception ex)
                {
                    throw new Sessions.StoreException((Text2.Messages2.FlushFailed()) + ex.Message, ex);
                }
            }
        }
    }
}
