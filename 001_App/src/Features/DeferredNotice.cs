/*
 * Waits for a Configuration.TypesAdded message that includes Nodes.StatisticsRecord. It then reads
 * a value through the tracker's pages and, once that value reaches threshold, shows a native
 * notice once with the localized title and message texts. After showing, the shown flag blocks any
 * repeat and the mediator unregisters from TypesAdded.
 */
namespace Features
{
    sealed class DeferredNotice : global::Nodes.ViewMediator<DeferredNotice>
    {
        #region ViewMediator Members

        public override void Activate()
        {
            ((global::App.Actions.Context<DeferredNotice>)this).B().Attach((global::App.Threading.IEntity)this, new[] { global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc });
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            // 처리 완료 유무
            if (shown == false)
            {
                var added = message as global::Configuration.TypesAdded;
                // The as-cast gives null for other message kinds, and the null check filters those
                // out before Types is read.
                if ((null != added) && added.Types.Contains(typeof(global::Nodes.StatisticsRecord)))
                {
                    // The entry found under 14 in Section2 is passed to SetHandle to get the
                    // number compared below; for example, 2499 keeps waiting and 2500 shows the
                    // notice.
                    var value = ((global::Configuration.TrackerBase)GetName()).Context().Pages().SetHandle(((global::Configuration.TrackerBase)GetName()).Store().Section2().Find(14));
                    if (value >= threshold)
                    {
                        shown = true;
                        var localizer = ((global::Configuration.TrackerBase)GetName()).Cache();
                        listener.A(localizer.Localize(titleKey), localizer.Localize(messageKey));
                        ((global::App.Actions.Context<DeferredNotice>)this).B().Unregister(global::App.Actions.EventKey<global::Configuration.TypesAdded>.BCc, this);
                    }
                }
            }
        }
        #endregion

        readonly long threshold = 2500;
        readonly global::Hud.NativeListenerBase listener;
        bool shown;
        string titleKey;
        string messageKey;
        public DeferredNotice(global::Hud.NativeListenerBase listener, string titleKey, string messageKey)
        {
            this.listener = listener;
            this.titleKey = titleKey;
            this.messageKey = messageKey;
        }
    }
}
