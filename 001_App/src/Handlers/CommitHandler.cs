/*
 * Handles a commit request by asking the owning store session to activate in the Committed mode,
 * which watches the journal's entries and reports a successful watch as a completed migration. Any
 * failure is rethrown as a StoreException.
 */
using CommitRequest = Messages.CommitRequest;

namespace Handlers
{
    internal sealed class CommitHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public CommitHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<CommitRequest>.Key)
            {
                try
                {
                    session.Activate(Archive.SendStatus.Committed);
                }
                catch (System.Exception ex)
                {
                    throw new Sessions.StoreException((Text2.Messages2.CommitRequestFailed()) + ex.Message, ex);
                }
            }
        }
    }
}
