/*
 * Builds a set of IFeature objects from injected factories and forwards this mediator's messages
 * to them. GetSettings invokes each factory with the hub as the session, keeps only features whose
 * IsPending is true, subscribes to their Finished event and then calls NotifyListeners. A
 * Configuration.Refreshed message calls Resume on every kept feature instead of being forwarded,
 * and the other attached keys go to each feature's OnMessage. GetContext disposes every kept
 * feature before the base teardown.
 */
using System.Collections.Generic;

namespace Features
{
    sealed class FeatureHub : global::Nodes.ViewMediator<FeatureHub>
    {
        public FeatureHub(IEnumerable<System.Func<global::Views.ISession, global::Features.IFeature>> factories)
        {
            this.factories = factories;
        }

        #region Context<T> Members
        public override void Activate()
        {
            ((global::App.Actions.Context<FeatureHub>)this).B().Attach(this, new[] { global::App.Actions.EventKey<global::Configuration.Refreshed>.BCc, global::App.Actions.EventKey<global::Archive.ItemWithTagMessage>.BCc, global::App.Actions.EventKey<global::Configuration.ChildAttached>.BCc, global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc, });
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            // Refreshed returns early, so features never receive it through OnMessage.
            if (((global::App.Threading.IMessage)message).GetKey() == global::App.Actions.EventKey<global::Configuration.Refreshed>.BCc)
            {
                foreach (var feature in features)
                    feature.Resume();
                return;
            }
            foreach (var feature in features)
                feature.OnMessage(message);
        }
        #endregion

        #region ViewMediator Members
        public override void GetSettings()
        {
            features = new System.Collections.Generic.List<global::Features.IFeature>();
            global::Features.IFeature feature;
            foreach (var factory in factories)
            {
                feature = factory.Invoke(this);
                // Features that are not pending when created are dropped, so they get no messages
                // and no Dispose call.
                if (feature.IsPending())
                {
                    feature.Finished += OnFeatureFinished;
                    features.Add(feature);
                }
            }
            NotifyListeners();
        }

        public override void GetContext()
        {
            foreach (var feature in features)
                feature.Dispose();
            base.GetContext();
        }
        #endregion

        void OnFeatureFinished(global::Features.IFeature feature)
        {
        }

        System.Collections.Generic.List<global::Features.IFeature> features;
        readonly System.Collections.Generic.IEnumerable<System.Func<global::Views.ISession, global::Features.IFeature>> factories;
    }
}
