/*
 * Opens a selection dialog when a ContextReadyMessage of kind TU arrives, and turns a chosen item
 * into a UnitEffectHolder dispatch. Activate subscribes to that one message key. The list holds
 * the Ranks() entries whose node Category is ShortcutKey.Jv and that pass MeetsRequirements. If
 * the message's data set holds a matching Id, that entry is preselected. The dialog field is the
 * only per-dialog state: HandleMessage creates it, and CloseDialog disposes and clears it on a
 * close button, on a selection and in GetContext. GetSettings, before calling the base, issues a
 * SetItemCommand for every active member not yet described by the tracked root or by the rank with
 * Id 9120.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Algorithms;
using Commands;
using Core;
using Configuration;
using App.Views;
using App.Threading;
using App.Scenery;
using TutorialSteps;
using App.Actions;
using Handlers;
using Views;
using Nodes;
using Archive;
using Game2;
using Logging;
using Text2;

namespace App.Scenes
{
    public sealed class PartyMemberController : ViewMediator<PartyMemberController>
    {
        /// <summary>
        /// Called with this controller as the session, the filtered groups and a title string; it
        /// must return a dialog that accepts AddItemsChangedHandler.
        /// </summary>
        private readonly Func<ISession, ICollection<NodeGroup2>, string, SelectionDialog> viewFactory;
        /// <summary>
        /// Non-null only while a dialog is open, which lets the null check in HandleMessage ignore
        /// repeat messages instead of stacking dialogs.
        /// </summary>
        private SelectionDialog dialog;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartyMemberController(Func<ISession, ICollection<NodeGroup2>, string, SelectionDialog> view)
        {
            this.viewFactory = view;
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void Activate()
        {
            ((Context<PartyMemberController>)this).B().Attach(this, new string[] { EventKey<ContextReadyMessage>.BCc });
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void HandleMessage(IMessage _event)
        {
            if (_event is ContextReadyMessage)
            {
                ContextReadyMessage _e = _event as ContextReadyMessage;

                if (ButtonAction.TU != _e.Kind)
                {
                    return;
                }

                if (null == this.dialog)
                {
                    // フレンド一覧作成
                    List<NodeGroup2> sourceUsers = new List<NodeGroup2>();

                    // MeetsRequirements gets the current context and an empty key array, so no
                    // extra keys are waived.
                    foreach (var group in ((TrackerBase)base.GetName()).Context().Ranks().Where(_ => ((ModelEntity)_.GetNode()).Category == ShortcutKey.Jv))
                    {
                        if (group.GetNode().MeetsRequirements(((TrackerBase)base.GetName()).Context(), new ShortcutKey[0]))
                        {
                            sourceUsers.Add(group);
                        }
                    }

                    this.dialog = this.viewFactory.Invoke(this, sourceUsers, Messages2.IY());
                    this.dialog.AddItemsChangedHandler(HandleDialogEvent);

                    // Preselection happens only when the data set exists and has the key. The
                    // stored value is cast to uint; if no listed group has that Id, nothing is
                    // selected and the dialog still opens.
                    if (null != _e.DataSet
                     && _e.DataSet.Contains(Messages2.Is()))
                    {
                        uint targetId = (uint)_e.DataSet[Messages2.Is()];

                        NodeGroup2 user = sourceUsers.FirstOrDefault(_ => ((ModelEntity)_.GetNode()).Id == targetId);

                        if (null != user)
                        {
                            this.dialog.SelectItem(user);
                        }
                    }
                }
            }
        }

        public override void GetSettings()
        {
            // Members are the active members whose GetKind is false and that neither the tracked
            // root nor this rank already describes, so running GetSettings again skips members
            // handled before.
            var friends = ((TrackerBase)base.GetName()).Context().Ranks().FirstOrDefault(_ => 9120u == ((ModelEntity)_.GetNode()).Id);
            var members = ((TrackerBase)base.GetName()).Context().Labels().GetActiveMembers().Where(_ => ((QuantifiedNode)_).GetKind() == false && false == ((Context<PartyMemberController>)this).a().A<TrackedItems>().Root().Describe().Contains(_) && false == friends.Describe().Contains(_));

            // One SetItemCommand per remaining member, each marked AutoRelease, all targeting the
            // 9120 rank.
            foreach (var _member in members)
            {
                ((Context<PartyMemberController>)this).b().A(new SetItemCommand() { Item = _member, Value = friends, AutoRelease = true });
            }

            base.GetSettings();
        }

        private void HandleDialogEvent(object sender, PayloadEventArgs e)
        {
            // A matching label means an item was picked: the payload is cast with as, so a
            // non-MapItem payload reaches AssignMember as null, and the button switch below is
            // skipped.
            if (string.Compare(e.GetLabel(), Messages2.Iy()) == 0)
            {
                this.AssignMember(e.GetPayload() as MapItem);

                return;
            }

            // TV and Tu both close the dialog; any other source leaves it open.
            switch (e.GetSource())
            {
                case ButtonAction.TV:
                    this.CloseDialog();
                    break;

                case ButtonAction.Tu:
                    this.CloseDialog();
                    break;

                default:
                    break;
            }
        }

        private void CloseDialog()
        {
            if (null != this.dialog)
            {
                this.dialog.Dispose();
                this.dialog = null;
            }
        }

        /// <summary>
        /// Teardown shares CloseDialog, so a dialog still open when the controller is torn down is
        /// disposed.
        /// </summary>
        public override void GetContext()
        {
            this.CloseDialog();
        }

        /// <summary>
        /// Pairs the picked item with the tracked root, then closes the dialog, so one dialog
        /// yields at most one assignment through this path.
        /// </summary>
        private void AssignMember(MapItem data)
        {
            ((Dispatcher)((Context<PartyMemberController>)this).B()).A(new UnitEffectHolder() { unit = data, effect = ((Context<PartyMemberController>)this).a().A<TrackedItems>().Root() });

            this.CloseDialog();
        }
    }
}
