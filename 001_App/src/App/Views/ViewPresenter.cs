/*
 * Owns a SceneObjectManager and connects it to the message system. The constructor only stores a
 * factory, a scheduler and a message handler. GetSettings builds the manager, schedules its
 * OnSceneScaled tick, adds the selection listener, points the handler at the manager and creates
 * the relay, so it must run before GetContext or any of the Object methods. Activate subscribes to
 * seven event keys, HandleMessage wraps each incoming message and pushes it into the relay, and
 * selections return to the bus as ViewReadyMessage.
 */
namespace App.Views
{
    public sealed class ViewPresenter : Nodes.ViewMediator<ViewPresenter>
    {
        public ViewPresenter(System.Func<global::Views.ISession, SceneObjectManager> sceneObjectManagerFactory, Sessions.CallbackScheduler scheduler, Game2.MessageHandler messageHandler)
        {
            this.sceneObjectManagerFactory = sceneObjectManagerFactory;
            this.scheduler = scheduler;
            this.messageHandler = messageHandler;
        }

        public override void Activate()
        {
            ((App.Actions.Context<ViewPresenter>)this).B().Attach(this, new string[] { App.Actions.EventKey<PlaceDataMessage>.BCc, App.Actions.EventKey<PageRequestMessage>.BCc, App.Actions.EventKey<ViewRemoveRequest>.BCc, App.Actions.EventKey<ViewPresentationRequest>.BCc, App.Actions.EventKey<ViewAttachRequest>.BCc, App.Actions.EventKey<Hud.ScreenRequest>.BCc, App.Actions.EventKey<Configuration.ReferenceAdded>.BCc });
        }

        public override void HandleMessage(App.Threading.IMessage message)
        {
            // Messages received before GetSettings creates the relay are dropped, not queued.
            if (this.relay != null)
            {
                this.relay.Push(new TutorialSteps.ComponentMessage { component = message });
            }
        }

        public override void GetSettings()
        {
            this.sceneObjectManager = this.sceneObjectManagerFactory((global::Views.ISession)this);
            this.scheduler.Schedule(new Sessions.CallbackScheduler.TickHandler(this.sceneObjectManager.OnSceneScaled));
            this.sceneObjectManager.AddSelectionListener(this.OnViewSelected);
            this.messageHandler.SetTarget(this.sceneObjectManager);
            this.relay = new App.Scenes.Relay(new App.Scenes.Forwarder(this.messageHandler.GetOperation()), this.OnRelayChanged);
            this.NotifyListeners();
        }

        public override void GetContext()
        {
            // A new TickHandler over the same target and method is equal to the one scheduled in
            // GetSettings, which lets it be unscheduled here.
            this.scheduler.Unschedule(new Sessions.CallbackScheduler.TickHandler(this.sceneObjectManager.OnSceneScaled));
            this.sceneObjectManager.RemoveSelectionListener(this.OnViewSelected);
        }

        /// <summary>
        /// Deferred, so the request bypasses per-owner tracking and goes to the transient sink.
        /// </summary>
        internal void AddObject(Handlers.QuantifiedNode owner, Life.Unity.Model.ViewCustomDataSet dataSet, string assetKey, string tag, Common2.ClientConfig position, Common2.ClientConfig target)
        {
            this.sceneObjectManager.PlaceWithTarget(owner, dataSet, assetKey, tag, position, target);
        }

        /// <summary>
        /// Places a new ownerless, deferred object; target is not used for ownerless placements.
        /// </summary>
        internal void MoveObject(Common2.ClientConfig position, Common2.ClientConfig target, string assetKey)
        {
            this.sceneObjectManager.PlaceAt(position, target, assetKey);
        }

        internal void UpdateObject(Common2.ClientConfig position, Common2.ClientConfig target, string assetKey, Life.Unity.Model.ViewCustomDataSet dataSet, string text)
        {
            this.sceneObjectManager.PlaceAtWithData(position, target, assetKey, dataSet, text);
        }

        private void OnRelayChanged(App.Scenes.Relay changed)
        {
            if (!changed.IsEmpty)
            {
                changed.Release();
            }
        }

        /// <summary>
        /// Re-publishes the selected view, owner and tag as a ViewReadyMessage.
        /// </summary>
        private void OnViewSelected(object sender, SceneObjectManager.SelectionEventArgs e)
        {
            ((Logging.Dispatcher)((App.Actions.Context<ViewPresenter>)this).B()).A(new ViewReadyMessage(e.View, e.Owner, e.Key));
        }

        private readonly System.Func<global::Views.ISession, SceneObjectManager> sceneObjectManagerFactory;
        private readonly Sessions.CallbackScheduler scheduler;
        private readonly Game2.MessageHandler messageHandler;
        private SceneObjectManager sceneObjectManager;
        private App.Scenes.Relay relay;
    }
}
