/*
 * Shows a native notice with localized title and message texts each time a message arrives for the
 * FeatureMarker key. Unlike DeferredNotice, it has no threshold check, no one-shot flag and no
 * unregistering, so every such message shows the notice again.
 */
namespace Features
{
    sealed class StringApplier : global::Nodes.ViewMediator<DeferredNotice>
    {
        #region ViewMediator Members
        public override void Activate()
        {
            ((global::App.Actions.Context<DeferredNotice>)this).B().Attach(this, new[] { global::App.Actions.EventKey<FeatureMarker>.BCc });
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            var localizer = ((global::Configuration.TrackerBase)GetName()).Cache();
            listener.A(localizer.Localize(titleKey), localizer.Localize(messageKey));
        }
        #endregion

        readonly global::Hud.NativeListenerBase listener;
        string titleKey;
        string messageKey;
        public StringApplier(global::Hud.NativeListenerBase listener, string titleKey, string messageKey)
        {
            this.listener = listener;
            this.titleKey = titleKey;
            this.messageKey = messageKey;
        }
    }
}
