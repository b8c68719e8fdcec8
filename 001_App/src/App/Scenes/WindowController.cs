/*
 * Connects a DialogWindow to a node graph built by an actor node. GetSettings creates the window,
 * subscribes to its actions, hands this controller to the actor node and wraps the built nodes in
 * a Relay. After that, each message on the five subscribed keys is wrapped in a ComponentMessage
 * and pushed into the relay. Messages arriving before GetSettings are dropped because the relay is
 * still null. Window button actions travel the other way, as EventPayload dispatches. GetContext
 * unsubscribes and disposes the window but leaves the relay in place.
 */
using System;

using Algorithms;
using Configuration;
using App.Views;
using Hud;
using App.Threading;
using App.Scenery;
using TutorialSteps;
using App.Actions;
using Handlers;
using Views;
using Archive;
using Logging;
using Nodes;

namespace App.Scenes
{
    public sealed class WindowController : ViewMediator<WindowController>
    {
        private readonly Func<ISession, DialogWindow> viewFactory;
        private readonly ActorNodeBase actorNode;
        private DialogWindow window;
        private Relay relay;
        /// <summary>
        /// Last visibility requested through SetVisible; GetTag reports it.
        /// </summary>
        private bool visible;

        private QuantifiedNode node;
        public QuantifiedNode GetName()
        {
            return this.node;
        }
        public void Context2(QuantifiedNode value)
        {
            this.node = value;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WindowController(Func<ISession, DialogWindow> view, ActorNodeBase data)
        {
            this.viewFactory = view;
            this.actorNode = data;
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void Activate()
        {
            ((Context<WindowController>)this).B().Attach(this, new string[] { EventKey<EventPayload>.BCc, EventKey<UnitRefHolder>.BCc, EventKey<StyleApplied>.BCc, EventKey<AppearanceApplied>.BCc, EventKey<ItemsChanged>.BCc });
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void HandleMessage(IMessage e)
        {
            if (this.relay != null)
            {
                // The original message travels as the component of the wrapper.
                this.relay.Push(new ComponentMessage() { component = e });
            }
        }

        public override void GetSettings()
        {
            this.window = this.viewFactory.Invoke(this);

            this.window.AddItemsChangedHandler(HandleDialogAction);

            // SetContext must come before BuildNodes so the nodes are built with this controller
            // available.
            this.actorNode.SetContext(this);

            // ReleasePending is the relay's callback and is handed the relay itself.
            this.relay = new Relay(new Forwarder(this.actorNode.BuildNodes()), ReleasePending);
        }

        public override void GetContext()
        {
            // The handler is removed before disposal, so a disposed window cannot dispatch further
            // actions.
            this.window.RemoveItemsChangedHandler(HandleDialogAction);

            this.window.Dispose();
            this.window = null;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal bool GetTag()
        {
            return this.visible;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetVisible(bool value)
        {
            this.visible = value;
            // Needs a live window, so it is only valid between GetSettings and GetContext.
            this.window.SetActive2(value);
        }

        private void HandleDialogAction(object _, DialogWindow.DialogActionEventArgs e)
        {
            ((Dispatcher)((Context<WindowController>)this).B()).A(new EventPayload() { Category = e.GetAction(), Name = e.GetPayload(), Value = null });
        }

        private void ReleasePending(Relay that)
        {
            // Release runs only when the relay holds something.
            if (!that.IsEmpty)
            {
                that.Release();
            }
        }
    }
}
