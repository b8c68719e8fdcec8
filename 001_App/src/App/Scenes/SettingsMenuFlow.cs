/*
 * Mediates a settings dialogue. It listens for six message kinds, builds a
 * DialogueSettingPresenter on the first TokenRequest, and turns that presenter's button events
 * into presenter calls, outgoing messages or a boolean result callback. The presenter reference
 * and the isSubmitting flag are the shared state. A name submission sets the flag and takes a
 * catalog hold, and the TextMessage reply clears both. GetSettings must run before eligibility
 * messages arrive, because it subscribes to setting changes and loads the query that
 * NotifyIfEligible tests; GetContext removes that subscription and disposes the presenter.
 */
using System;
using App.Actions;
using App.Threading;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Messages;
using Nodes;
using AnimationData;
using Views;

namespace App.Scenes
{
    public sealed class SettingsMenuFlow : ViewMediator<SettingsMenuFlow>
    {
        private readonly Func<ContactPresenter, DialogueSettingPresenter> presenterFactory;
        /// <summary>
        /// Receives false for two dialog labels and true from NotifyIfEligible; only
        /// NotifyIfEligible checks it for null before calling it.
        /// </summary>
        private readonly Action<bool> resultCallback;
        /// <summary>
        /// Opened with Application.OpenURL for one dialog label, after which the content items are
        /// requested again.
        /// </summary>
        private readonly string linkUrl;
        /// <summary>
        /// Id passed to Section8().Find in GetSettings to obtain eligibilityQuery.
        /// </summary>
        private readonly uint queryId = 9273;
        private DialogueSettingPresenter presenter;
        private Query eligibilityQuery;
        /// <summary>
        /// Set by SubmitName and cleared by the TextMessage reply; while it is set, OnMenuEvent
        /// drops every presenter event and SubmitName ignores repeat calls.
        /// </summary>
        private bool isSubmitting;

        public SettingsMenuFlow(string url, Func<ContactPresenter, DialogueSettingPresenter> initiate, Action<bool> callback)
        {
            linkUrl = url;
            presenterFactory = initiate;
            resultCallback = callback;
        }

        /// <summary>
        /// Subscribes to exactly the six keys that HandleMessage branches on.
        /// </summary>
        public override void Activate()
        {
            ((Context<SettingsMenuFlow>) this).B().Attach(this, new[]
            {
                EventKey<TokenRequest>.BCc,
                EventKey<TextMessage>.BCc,
                EventKey<DescriptorMessage>.BCc,
                EventKey<ElementStyled>.BCc,
                EventKey<EventPayload>.BCc,
                EventKey<Refreshed>.BCc
            });
        }

        public override void HandleMessage(IMessage o)
        {
            if (((IMessage) o).GetKey() == EventKey<TokenRequest>.BCc)
            {
                // The presenter is built once and then reused; after CloseMenu sets it to null,
                // the next TokenRequest builds a fresh one.
                if (null == presenter)
                {
                    presenter = presenterFactory(GetName());
                    presenter.AddItemsChangedHandler(OnMenuEvent);
                }
            }
            else if (((IMessage) o).GetKey() == EventKey<TextMessage>.BCc)
            {
                var entity = o as TextMessage;
                // Status 0 takes the accepted path; any other status is handled as a rejection.
                if (0 == entity.Status)
                {
                    OnNameAccepted(entity.Text);
                }
                else
                {
                    OnNameRejected(entity.Text);
                }
            }
            else if (EventKey<EventPayload>.BCc == ((IMessage) o).GetKey())
            {
                var hh = o as EventPayload;
                // Acts only on payloads addressed to this flow with category TradeClick;
                // GetContext then removes the setting subscription and closes the menu before
                // LevelStartedSignal is sent.
                if (this != hh.Value) return;
                var s = hh.Category;
                if (s != ButtonAction.TradeClick) return;
                GetContext();
                ((Context<SettingsMenuFlow>) this).b().A(new LevelStartedSignal());
            }
            else if (EventKey<DescriptorMessage>.BCc == ((IMessage) o).GetKey())
            {
                if (null != presenter)
                    presenter.RefreshComponents();
            }
            else if (EventKey<ElementStyled>.BCc == ((IMessage) o).GetKey())
            {
                var p = o as ElementStyled;
                // Only styled elements of kind Quality.ij lead to an eligibility check, while
                // Refreshed messages always check.
                if (Quality.ij == p.Element.GetKind())
                {
                    NotifyIfEligible();
                }
            }
            else if (((IMessage) o).GetKey() == EventKey<Refreshed>.BCc)
            {
                NotifyIfEligible();
            }
        }

        public override void GetSettings()
        {
            GetName().AppContext().AddSettingChanged(OnSettingChanged);
            eligibilityQuery = ((TrackerBase) GetName()).Store().Section8().Find(queryId);
            base.GetSettings();
        }

        /// <summary>
        /// Also reached from the TradeClick payload branch of HandleMessage, not only from the
        /// framework.
        /// </summary>
        public override void GetContext()
        {
            GetName().AppContext().RemoveSettingChanged(OnSettingChanged);
            CloseMenu();
        }

        /// <summary>
        /// Any setting change makes the open presenter refresh its components; with no presenter it
        /// does nothing.
        /// </summary>
        private void OnSettingChanged(Life.Model.Setting o, object p)
        {
            if (null != presenter) presenter.RefreshComponents();
        }

        private void OnMenuEvent(object o, PayloadEventArgs p)
        {
            // While a name reply is pending, buttons cannot close, save or resubmit the dialog.
            if (isSubmitting) return;
            switch (p.GetSource())
            {
                case ButtonAction.Tu:
                    CloseMenu();
                    break;

                // Requests the dialog's content items again through DialogueSettingPresenter.View.
                case ButtonAction.TV:
                    presenter.View();
                    break;

                case ButtonAction.TradeClick:
                    // All settings are persisted before the presenter is disposed.
                    GetName().AppContext().PersistAll();
                    CloseMenu();
                    break;

                case ButtonAction.TW:
                    // A payload that is not a string arrives here as null, which SubmitName turns
                    // into an empty string.
                    SubmitName(p.GetPayload() as string);
                    break;

                case ButtonAction.TU:
                    // The label selects the action. A label that matches no branch is forwarded at
                    // the end as an EventPayload carrying this flow, the source and the payload.
                    if (p.GetLabel() == Text2.Messages2.iP())
                    {
                        presenter.Root();
                    }
                    else if (p.GetLabel() == Text2.Messages2.ip())
                    {
                        UnityEngine.Application.OpenURL(this.linkUrl);
                        presenter.View();
                    }
                    else if (p.GetLabel() == Text2.Messages2.iQ())
                    {
                        presenter.OpenPanel();
                    }
                    else if (p.GetLabel() == Text2.Messages2.iq())
                    {
                        presenter.ClosePanel();
                    }
                    else if (p.GetLabel() == Text2.Messages2.iR())
                    {
                        // This label and the next both report a negative result, and neither
                        // closes the menu.
                        resultCallback(false);
                    }
                    else if (p.GetLabel() == Text2.Messages2.ir())
                    {
                        resultCallback(false);
                    }
                    else if (p.GetLabel() == Text2.Messages2.iS())
                    {
                        // The hold taken with Register(this) is released by ReleaseCatalog once the
                        // callback request completes.
                        GetName().Catalog()
                            .Register(this);
                        ((Dispatcher) ((Context<SettingsMenuFlow>) this).B()).A(new Hud.CallbackRequest
                        {
                            State = this,
                            OnComplete = ReleaseCatalog
                        });
                    }
                    else if (p.GetLabel() == Text2.Messages2.@is())
                    {
                        presenter.ResetPanel();
                    }
                    else if (p.GetLabel() == Text2.Messages2.iT())
                    {
                        ((Dispatcher) ((Context<SettingsMenuFlow>) this).B()).A(new SceneRequest(new ActionWidget(this, GetName(),
                                Text2.Messages2.IT(), Text2.Messages2.It()),
                            this, new object[] {ButtonAction.Tu}));
                    }
                    else if (p.GetLabel() == Text2.Messages2.it())
                    {
                        ((Context<SettingsMenuFlow>) this).b().A(new SaveMessage {Tag = Text2.Messages2.iU(), Key = ConfigKeys.regionKey});
                    }
                    else
                    {
                        ((Dispatcher) ((Context<SettingsMenuFlow>) this).B()).A(new EventPayload {Category = p.GetSource(), Value = this, Name = p.GetLabel(), Parameters = new object[] {p.GetPayload()}});
                    }

                    break;
            }
        }

        /// <summary>
        /// Starts the name round trip: it sets isSubmitting, registers a catalog hold, asks the
        /// presenter to save and then sends the NameMessage. The TextMessage branch of
        /// HandleMessage later clears the flag and releases the hold through OnNameAccepted or
        /// OnNameRejected.
        /// </summary>
        private void SubmitName(string o)
        {
            if (!isSubmitting)
            {
                // Null is replaced so the NameMessage always carries a string.
                if (null == o) o = string.Empty;
                isSubmitting = true;
                GetName().Catalog()
                    .Register(this);
                presenter.SaveSettings();
                ((Context<SettingsMenuFlow>) this).b().A(new NameMessage {Text = o});
            }
        }

        /// <summary>
        /// On acceptance the flow releases the hold, opens a DataWidget scene, requests the content
        /// items again and sends a StopRequest, in that order.
        /// </summary>
        private void OnNameAccepted(string o)
        {
            isSubmitting = false;
            GetName().Catalog()
                .Unregister(this);
            ((Dispatcher) ((Context<SettingsMenuFlow>) this).B()).A(new SceneRequest(new DataWidget(this, GetName(),
                    Text2.Messages2.iu(), Text2.Messages2.iV(), Text2.Messages2.gz(), Text2.Messages2.HA(), Text2.Messages2.Ha()),
                this, null));
            if (null != presenter) presenter.View();
            ((Context<SettingsMenuFlow>) this).b().A(new Messages.StopRequest());
        }

        private void OnNameRejected(string o)
        {
            isSubmitting = false;
            GetName().Catalog()
                .Unregister(this);
            // On rejection the dialog's OnLoadFinishing hook runs through ClearSettings, and the
            // menu stays open.
            if (null != presenter) presenter.ClearSettings();
        }

        private void CloseMenu()
        {
            if (null != presenter)
            {
                // The handler is detached before Dispose so no later button events reach the
                // disposed presenter. Setting the field to null makes repeated calls do nothing.
                presenter.RemoveItemsChangedHandler(OnMenuEvent);
                presenter.Dispose();
                presenter = null;
            }
        }

        /// <summary>
        /// Calls resultCallback(true) only when a callback exists, the GoogleCloudToggle setting
        /// reads false and eligibilityQuery accepts the tracker context; if any of these fails, it
        /// returns without a call.
        /// </summary>
        private void NotifyIfEligible()
        {
            if (null != resultCallback)
            {
                if ((bool) GetName().AppContext().GetValue(Life.Model.Setting.GoogleCloudToggle))
                {
                    return;
                }
                if (true != eligibilityQuery.Accepts(((TrackerBase) GetName()).Context(), null)) return;
                resultCallback(true);
            }
        }

        /// <summary>
        /// OnComplete handler of the CallbackRequest sent from OnMenuEvent; it releases the hold
        /// registered there.
        /// </summary>
        private void ReleaseCatalog()
        {
            GetName().Catalog()
                .Unregister(this);
        }
    }
}
