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
        /// Routing is by the request's key, and a failure while handling it
        /// is wrapped too. Start and Stop go through Attempt; Abort queues Stopped on the
        /// dispatcher.
        /// </summary>
        public override void A(App.Threading.IRequest request)
        {
            try
            {
                if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<StartRequest>.Key)
                {
                    session.Attempt(Archive.SendStatus.Started);
                }
                else if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<StopRequest>.Key)
                {
                    session.Attempt(Archive.SendStatus.Stopped);
                }
                else if (((App.Threading.IMessage)request).GetKey() == App.Actions.EventKey<AbortRequest>.Key)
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
