using System.Collections.Generic;
using App.Actions;
using App.Threading;
using Logging;
using Xunit;

namespace Tests
{
    /// <summary>The hub, driven with the game's own requests and view messages.</summary>
    public class HubTests
    {
        private sealed class RecordingHandler : CommandHandler
        {
            public readonly List<IRequest> Received;

            public RecordingHandler(List<IRequest> received)
            {
                this.Received = received;
            }

            public override void A(IRequest request)
            {
                this.Received.Add(request);
            }
        }

        private sealed class StartListener : Context<StartListener>
        {
            public readonly List<IMessage> Received = new List<IMessage>();

            public override void Activate()
            {
                this.GetContext().Attach(this, EventKey<Features.StartSignal>.Key);
            }

            public override void HandleMessage(IMessage message)
            {
                this.Received.Add(message);
            }
        }

        [Fact]
        public void RequestReachesTheHandlerRegisteredForItsKey()
        {
            Host hub = new Host(null, null, null);
            List<IRequest> started = new List<IRequest>();
            List<IRequest> stopped = new List<IRequest>();
            hub.A().RegisterHandler(EventKey<Messages.StartRequest>.BCc, new RecordingHandler(started));
            hub.Bus().Subscribe(EventKey<Messages.StopRequest>.Key, new RecordingHandler(stopped));

            Messages.StartRequest request = new Messages.StartRequest();
            hub.GetNotifications().Notify(request);

            Assert.Same(request, Assert.Single(started));
            Assert.Empty(stopped);

            hub.A().Unregister(EventKey<Messages.StartRequest>.BCc);
            hub.A().A((IRequest)new Messages.StartRequest());
            Assert.Single(started);
            Assert.False(hub.Events().HasSubscribers(EventKey<Messages.StartRequest>.Key));
        }

        [Fact]
        public void HandlersOfOneKeyRunInTheOrderRegistered()
        {
            Host hub = new Host(null, null, null);
            List<IRequest> order = new List<IRequest>();
            RecordingHandler first = new RecordingHandler(new List<IRequest>());
            RecordingHandler second = new RecordingHandler(order);
            hub.A().RegisterHandler(EventKey<Messages.AbortRequest>.Key, first);
            hub.A().RegisterHandler(EventKey<Messages.AbortRequest>.Key, second);

            hub.A().Notify(new Messages.AbortRequest());

            Assert.Single(first.Received);
            Assert.Single(second.Received);
            Assert.Same(hub.A(), second.A());
        }

        [Fact]
        public void SubscriberGetsOnlyTheKeysItSubscribedTo()
        {
            Host hub = new Host(null, null, null);
            StartListener listener = new StartListener();
            hub.B().AddAs(listener, "loader");

            hub.B().A(new Features.TickSignal());
            Features.StartSignal start = new Features.StartSignal();
            hub.B().Dispatch(start);

            Assert.Same(start, Assert.Single(listener.Received));
            Assert.Same(listener, Assert.Single(hub.B().FindAll("loader")));

            hub.B().Remove(listener.GetName());
            hub.B().Send(new Features.StartSignal());
            Assert.Single(listener.Received);
        }
    }
}
