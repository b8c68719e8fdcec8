/*
 * Drives a reward window for one level. It listens for options and queued-request messages, opens
 * the window when the options match its level, and turns window button labels into outgoing
 * requests. OnWindowEvent is the single entry point for UI input: it routes each known label to
 * one action method and ignores unknown labels. State read back through OnStateRead is kept in
 * resultLabel so that ShareResult can put it into the shared text. The link, state and abort
 * requests share the operationCompleted flag, so once a link is sent the other two stop sending.
 */
using System;
using App.Actions;
using App.Threading;
using Archive;
using Configuration;
using Core;
using Game2;
using Hud;
using Life.Unity.Model;
using Logging;
using Messages;
using AnimationData;
using Nodes;

namespace App.Scenes
{
    public sealed class RewardActionFlow : ViewMediator<RewardActionFlow>
    {
        /// <summary>
        /// Passed unchanged to OpenMarket.
        /// </summary>
        private readonly String nodeId;
        /// <summary>
        /// Compared with Options.Bitrate of each incoming OptionsMessage; only a match can open the
        /// window.
        /// </summary>
        private readonly int levelId;

        /// <summary>
        /// Null until the first matching OptionsMessage; RequestQueued messages are ignored while
        /// it is null.
        /// </summary>
        private WidgetWindowHost window;
        /// <summary>
        /// Set only by RequestLink and never cleared in this class, so it blocks later link, state
        /// and abort requests for the object's lifetime.
        /// </summary>
        private bool operationCompleted = false;
        /// <summary>
        /// Last label from OnStateRead. It is reset to null each time a new window is created, so
        /// sharing before any state read puts null into the parameters.
        /// </summary>
        private String resultLabel;

        public RewardActionFlow(String nodeId, int levelId)
        {
            this.nodeId = nodeId;
            this.levelId = levelId;
        }

        /// <summary>
        /// Subscribes to exactly two message keys, so HandleMessage sees only these.
        /// </summary>
        public override void Activate()
        {
            ((Context<RewardActionFlow>)this).GetContext().Attach(this, new string[] { EventKey<OptionsMessage>.Id, EventKey<RequestQueued>.Id });
        }

        public override void HandleMessage(IMessage e)
        {
            if (((IMessage)e).GetKey() == EventKey<OptionsMessage>.Id)
            {
                OptionsMessage evt = e as OptionsMessage;

                // Status 0 is the only status accepted. For example, levelId 3 opens the window on
                // Status 0 with Bitrate 3, but not on Bitrate 4 or on a nonzero status.
                if (evt.Status == 0 && this.levelId == evt.Options.Bitrate)
                {
                    this.OpenWindow();
                }
            } else if (EventKey<RequestQueued>.Id == ((IMessage)e).GetKey() && this.window != null)
            {
                RequestQueued queued = e as RequestQueued;
                // Only requests whose status is Sent update the window; other statuses are
                // dropped.
                if (queued.Options == SendStatus.Sent)
                {
                    this.OnMigrationState(queued.Request);
                }
            }
        }

        private void OnWindowEvent(object sender, PayloadEventArgs e)
        {
            string label = e.GetLabel();
            if (label == Text2.Messages2.LinkAction())
            {
                this.RequestLink();
            }
            else if (label == Text2.Messages2.ReadStateAction())
            {
                this.RequestState();
            }
            else if (label == Text2.Messages2.AbortAction())
            {
                this.RequestAbort();
            }
            else if (label == Text2.Messages2.StartLevelAction())
            {
                this.StartLevel();
            }
            else if (label == Text2.Messages2.OpenMarketAction())
            {
                this.OpenMarket();
            }
            else if (label == Text2.Messages2.ShareAction())
            {
                this.ShareResult();
            }
        }

        private void OpenWindow()
        {
            if (this.window == null)
            {
                this.resultLabel = null;
                // OnWindowEvent is wired here, so every later button press in this window arrives
                // through it.
                this.window = new WidgetWindowHost(base.GetName(), Text2.Messages2.RewardWindowName(), new WidgetWindowHost.WidgetSettings { OnEvent = this.OnWindowEvent });
                this.window.View();
            }
        }

        private void RequestLink()
        {
            if (!this.operationCompleted)
            {
                // The flag is set before sending, so a second press does nothing.
                this.operationCompleted = true;
                ((Context<RewardActionFlow>)this).GetTransform().Send(new LinkRequestMessage { linkToken = ConfigKeys.regionKey });
            }
        }

        private void RequestState()
        {
            // Reading state leaves the flag unchanged, so it may be repeated until a link is
            // requested; the reply arrives in OnStateRead.
            if (!this.operationCompleted)
            {
                ((Context<RewardActionFlow>)this).GetTransform().Send(new ReadStateMessage { Callback = this.OnStateRead });
            }
        }

        private void OnMigrationState(MigrationState state)
        {
            // Assumes the window is open; HandleMessage checks that before calling.
            this.window.QueueDataSet(new ViewCustomDataSet { { Text2.Messages2.MigrationStateKey(), state } });
        }

        private void RequestAbort()
        {
            // Blocked once RequestLink has run, like RequestState.
            if (!this.operationCompleted)
            {
                ((Context<RewardActionFlow>)this).GetTransform().Send(new AbortRequest());
            }
        }

        private void OpenMarket()
        {
            ((TrackerBase)base.GetName()).AppContext().OpenMarket(this.nodeId);
        }

        private void StartLevel()
        {
            ((Context<RewardActionFlow>)this).GetTransform().Send(new LevelStartedSignal());
        }

        private void ShareResult()
        {
            // Parameters for both localized strings: the last read result and a fixed source
            // entry.
            PropertyBag shareParams = new PropertyBag(new PropertyBag[0]);
            shareParams.Put(Text2.Messages2.ResultKey(), this.resultLabel);
            shareParams.Put(Text2.Messages2.SourceKey(), Text2.Messages2.SourceValue());

            TrackerBase tracker = (TrackerBase)base.GetName();
            // Title and text are localized from the same parameter bag, and the last argument is
            // passed as false.
            new ShareSender().Share(Text2.Messages2.ShareChannel(), tracker.Cache().LocalizeWithSettings(Text2.Messages2.ShareTitleKey(), shareParams), tracker.Cache().LocalizeWithSettings(Text2.Messages2.ShareTextKey(), shareParams), false);
        }

        private void OnStateRead(EventKind kind, String label)
        {
            // Stored first so that a later ShareResult uses this label, then pushed to the window
            // together with the event kind and source.
            this.resultLabel = label;
            this.window.QueueDataSet(new ViewCustomDataSet { { Text2.Messages2.EventKindKey(), kind }, { Text2.Messages2.ResultKey(), label }, { Text2.Messages2.SourceKey(), Text2.Messages2.SourceValue() } });
        }
    }
}
