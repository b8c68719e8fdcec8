/*
 * Drives a friends-list dialog and a three-state request cycle. A TU EventPayload with the
 * matching name opens the dialog, unless one is open, and may request a friend range.
 * DescriptorMessage and EntriesMessage replies both return the state to Idle and refresh the
 * dialog. Dialog buttons close it or ask for a connect or sync. ChangeState is where state
 * changes, and it keeps the dialog's hold flag equal to "state is not Idle," so the dialog is held
 * while a request is pending. A typical chain: open, then RangeMessage (InvitePrompt), then
 * EntriesMessage, then Idle and the entries are shown.
 */
using System.Collections.Generic;

using Algorithms;
using Logging;
using App.Core;
using Commands;
using Messages;
using Core;
using Configuration;
using App.Views;
using Hud;
using App.Threading;
using App.Scenery;
using App.Actions;
using Handlers;
using Views;
using Game2;
using Nodes;
using Text2;

namespace App.Scenes
{
    public sealed class SocialController : ViewMediator<SocialController>
    {
        private const string FriendsListKey = "FriendsList";
        private const string ConnectKey = "FacebookConnect";
        private const string InviteKey = "FacebookInvite";

        /// <summary>
        /// First index sent in every RangeMessage.
        /// </summary>
        private const int RangeStart = 20;

        private readonly string bgmGroup;
        private FriendsListDialog dialog;
        /// <summary>
        /// Starts as Idle, the enum's first member, because fields default to zero.
        /// </summary>
        private SocialController.SocialState state;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SocialController(string bgmGroup)
        {
            this.bgmGroup = bgmGroup;
            Initialize();
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void Activate()
        {
            ((Context<SocialController>)this).B().Attach(this, new string[] { EventKey<EventPayload>.BCc, EventKey<DescriptorMessage>.BCc, EventKey<EntriesMessage>.BCc });
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        public override void HandleMessage(IMessage _event)
        {
            if (EventKey<EventPayload>.BCc == (_event as IMessage).GetKey())
            {
                EventPayload _e = _event as EventPayload;

                if (ButtonAction.TU == _e.Category)
                {
                    // While a dialog is open, every TU event is dropped, not just the matching
                    // one.
                    if (this.IsDialogOpen())
                    {
                        return;
                    }

                    if (string.Compare(_e.Name, Messages2.Iv()) == 0)
                    {
                        // Opened with no option or data; content arrives later through
                        // UpdateFriends.
                        this.OpenDialog(null, null);

                        this.RequestFriendRange();

                        return;
                    }
                }
            }
            else if (EventKey<DescriptorMessage>.BCc == (_event as IMessage).GetKey())
            {
                // フレンド一覧取得
                DescriptorMessage _e = _event as DescriptorMessage;

                // Status nU or nu counts as a loaded friend list, and only that case triggers a
                // follow-up range request.
                this.HandleFriendsLoaded(_e.Status == EventKind.nU || _e.Status == EventKind.nu);
            }
            else if (EventKey<EntriesMessage>.BCc == (_event as IMessage).GetKey())
            {
                // ユーザー一覧のみのリストデータ取得
                EntriesMessage _e = _event as EntriesMessage;

                this.HandleEntriesLoaded(_e.Status == EventKind.nt, _e.Entries);
            }
        }

        public override void GetContext()
        {
            this.CloseDialog();
        }

        private void HandleDialogEvent(object sender, PayloadEventArgs e)
        {
            switch (e.GetSource())
            {
                // TV and Tu close the dialog; all other sources are told apart by label only.
                case ButtonAction.TV:
                    this.CloseDialog();
                    break;
                case ButtonAction.Tu:
                    this.CloseDialog();
                    break;
                default:
                    if (string.Compare(e.GetLabel(), Messages2.IW()) == 0)
                    {
                        this.RequestConnect();
                    }
                    else if (string.Compare(e.GetLabel(), Messages2.Iw()) == 0)
                    {
                        this.RequestSync();
                    }
                    break;
            }
        }

        private void OpenDialog(LoginResult option, ICollection<NetworkInfo> value)
        {
            if (!this.IsDialogOpen())
            {
                this.dialog = new FriendsListDialog(this, this.bgmGroup, option, value);
                this.dialog.AddItemsChangedHandler(HandleDialogEvent);

                // A dialog opened while a request is pending starts held.
                this.dialog.SetActive2(SocialState.Idle != this.state);
            }
        }

        private void CloseDialog()
        {
            if (this.IsDialogOpen())
            {
                this.dialog.Dispose();
                this.dialog = null;
            }
        }

        private bool IsDialogOpen()
        {
            return !(null == this.dialog);
        }

        private bool IsNotConnected()
        {
            return !(bool)base.GetName().AppContext().GetValue(global::Life.Model.Setting.SocialFacebookConnected);
        }

        private void RequestConnect()
        {
            // Acts only when Idle and IsNotConnected returns false. Switching to ConnectPrompt
            // before sending holds the dialog until a reply handler sets Idle again, and blocks a
            // second request meanwhile.
            if (SocialState.Idle == this.state && this.IsNotConnected() == false)
            {
                this.ChangeState(SocialController.SocialState.ConnectPrompt);

                ((Context<SocialController>)this).b().A(new LinkRequestMessage() { linkToken = ConfigKeys.regionKey });
            }
        }

        /// <summary>
        /// Sync does not touch state, so the dialog is not held and repeated requests are not
        /// blocked.
        /// </summary>
        private void RequestSync()
        {
            ((Context<SocialController>)this).b().A(new SyncRequestMessage() { accountId = ConfigKeys.regionKey, target = new LocalizedText() { primary = ((TrackerBase)base.GetName()).Cache().Localize(Messages2.IX()), secondary = ((TrackerBase)base.GetName()).Cache().Localize(Messages2.Ix()) } });
        }

        /// <summary>
        /// Idle must be set first, or the Idle check in RequestFriendRange would refuse the
        /// follow-up. The dialog is cleared with nulls before new entries arrive.
        /// </summary>
        private void HandleFriendsLoaded(bool hasDataFriendList)
        {
            this.ChangeState(SocialController.SocialState.Idle);

            if (this.IsDialogOpen())
            {
                this.dialog.UpdateFriends(null, null);

                if (hasDataFriendList)
                {
                    this.RequestFriendRange();
                }
            }
        }

        private void RequestFriendRange()
        {
            // Requests a range only when Idle and not connected. Example: after a
            // DescriptorMessage with status nU, the state is Idle, so this moves to InvitePrompt
            // and sends Start = 20.
            if (SocialState.Idle == this.state && this.IsNotConnected())
            {
                this.ChangeState(SocialController.SocialState.InvitePrompt);

                ((Context<SocialController>)this).b().A(new RangeMessage() { Start = RangeStart });
            }
        }

        /// <summary>
        /// データセットが変わった
        /// </summary>
        private void HandleEntriesLoaded(bool result, ICollection<NetworkInfo> dataUserlist)
        {
            this.ChangeState(SocialController.SocialState.Idle);

            if (this.IsDialogOpen())
            {
                // The option is passed as null, so only the entry list is shown.
                this.dialog.UpdateFriends(null, dataUserlist);
            }
        }

        /// <summary>
        /// 処理状態切り替え
        /// </summary>
        private void ChangeState(SocialController.SocialState nextState)
        {
            // The hold is applied before the state is stored; with no dialog, only the state
            // changes.
            if (null != this.dialog)
            {
                this.dialog.SetActive2(SocialState.Idle != nextState);
            }

            this.state = nextState;
        }

        private void Initialize()
        {
        }

        private enum SocialState
        {
            /// <summary>
            /// 初期状態
            /// </summary>
            Idle,
            ConnectPrompt,
            InvitePrompt,
        }
    }
}
