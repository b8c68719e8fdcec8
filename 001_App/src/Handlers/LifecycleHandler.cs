using StartRequest = Messages.StartRequest;
using StopRequest = Messages.StopRequest;
using AbortRequest = Messages.AbortRequest;

namespace Handlers
{
    internal sealed class LifecycleHandler : App.Threading.CommandHandler
    {
        private readonly Sessions.StoreSession session;

        public LifecycleHandler(Sessions.StoreSession owner)
        {
            session = owner;
        }

        /// <summary>
        /// Routing is by envelope key, so the request must be a Logging.Envelope, and a failed cast
        /// is wrapped too. Start and Stop go through Attempt; Abort queues Stopped on the
        /// dispatcher.
        /// </summary>
        public override void Handle(App.Threading.IRequest request)
        {
            try
            {
                if (((Logging.Envelope)request).GetKey() == App.Actions.EventKey<StartRequest>.Key)
                {
                    session.Attempt(Archive.SendStatus.Started);
                }
                else if (((Logging.Envelope)request).GetKey() == App.Actions.EventKey<StopRequest>.Key)
                {
                    session.Attempt(Archive.SendStatus.Stopped);
                }
                else if (((Logging.Envelope)request).GetKey() == App.Actions.EventKey<AbortRequest>.Key)
                {
                    this.session.Enqueue(Archive.SendStatus.Stopped);
                }
            }
            catch (System.Exception ex)
            {
                throw new Sessions.StoreException((Text2.Messages2.LifecycleFailed()) + ex.Message, ex);
            }
        }
    }
}
