using System;

namespace Features
{
    /// <summary>
    /// Asks the player to update from the store when the options report a level above
    /// requiredLevel.
    /// </summary>
    sealed class ReviewGate : global::Nodes.ViewMediator<ReviewGate>
    {
        public ReviewGate(int requiredLevel)
        {
            this.requiredLevel = requiredLevel;
        }
        readonly int requiredLevel;

        #region Context<T> Members
        public override void Activate()
        {
            ((global::App.Actions.Context<ReviewGate>)this).B().Attach(this, new[] { global::App.Actions.EventKey<global::Hud.EventPayload>.BCc, global::App.Actions.EventKey<global::Configuration.OptionsMessage>.BCc });
        }

        public override void HandleMessage(global::App.Threading.IMessage message)
        {
            if (((global::App.Threading.IMessage)message).GetKey() == global::App.Actions.EventKey<global::Configuration.OptionsMessage>.BCc)
            {
                var options = message as global::Configuration.OptionsMessage;
                if (global::Configuration.EventKind.nt == options.Status)
                {
                    // The widget shows only when status is nt and BXn is positive and strictly
                    // greater than requiredLevel. For example, a requiredLevel of 10 shows it from
                    // 11.
                    if (0 < options.Options.BXn)
                    {
                        if (requiredLevel < options.Options.BXn)
                        {
                            ((global::Logging.Dispatcher)((global::App.Actions.Context<ReviewGate>)this).B()).A(new global::Hud.SceneRequest(new global::AnimationData.ActionWidget(this, GetName(), global::Text2.Messages2.Ig(), null, null, null), this));
                        }
                    }
                }
            }
            else if (((global::App.Threading.IMessage)message).GetKey() == global::App.Actions.EventKey<global::Hud.EventPayload>.BCc)
            {
                var payload = message as global::Hud.EventPayload;
                // This matches only payloads from the widget created with this instance.
                if (Equals(payload.Value))
                {
                    // Only TU opens the market. Every answer sends LevelStartedSignal.
                    if (global::Game2.ButtonAction.TU == payload.Category)
                    {
                        ((Configuration.TrackerBase)GetName()).AppContext().OpenMarket(string.Empty);
                    }
                    ((global::App.Actions.Context<ReviewGate>)this).b().A(new global::Game2.LevelStartedSignal());
                }
            }
        }
        #endregion
    }
}
