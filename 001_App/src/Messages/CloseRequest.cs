/*
 * Maps an empty close request to a handler that ignores the request's contents and calls Close on
 * the store session. Close starts the session's dispatcher, creating it first if none exists, and
 * failures become StoreException.
 */
namespace Messages
{
    public sealed class CloseRequest : Logging.MessageBase<CloseRequest>
    {
    }
}
namespace Handlers
{
    internal sealed class CloseHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public CloseHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            try
            {
                session.Close();
            }
            catch (System.Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.CloseFailed()) + ex.Message, ex);
            }
        }
    }
}
