/*
 * A widget that shows a list of network entries through a DialogueFriendsListBase found in its
 * loaded view. It keeps the latest option and data in fields. The window stays disabled from
 * NotifyReady until the first load completes; then the stored data is pushed and the window is
 * enabled. UpdateFriends always stores new values but redraws only when the list exists and has no
 * child dialogues, so data arriving earlier is kept and shown on a later refresh.
 */
using System.Collections.Generic;

using static ApplicationViewMonoBehaviour;
using static LifeViewMonoBehaviour;

using Algorithms;
using Logging;
using Configuration;
using App.Actions;
using App.Core;
using App.Threading;
using App.Views;

using global::Life.Unity.Utility;

namespace Views
{
    public class FriendsListDialog : WidgetBase
    {
        private DialogueFriendsListBase list;
        /// <summary>
        /// The root view's transform, passed to the list on every redraw.
        /// </summary>
        private Command command;

        private LoginResult option;
        private ICollection<NetworkInfo> data;

        /// <summary>
        /// Remembered so a hold set before the list is found can be applied in NotifyReady.
        /// </summary>
        private bool holdInput;

        public FriendsListDialog(ISession rootView, string bgmGroup, LoginResult option, ICollection<NetworkInfo> data)
            : base(rootView.GetName())
        {
            this.command = (rootView as IEntity).GetTransform();

            this.option = option;
            this.data = data;

            LoadView(bgmGroup);
        }

        /// <summary>
        /// データセットが変わった
        /// </summary>
        public void UpdateFriends(LoginResult option, ICollection<NetworkInfo> data)
        {
            this.option = option;
            this.data = data;

            // Skips the redraw before the view is ready or while a child dialogue is open; the new
            // values stay stored.
            if (null == this.list || 0 < this.list.GetChildDialogues().Count)
            {
                return;
            }

            RefreshComponents();
        }

        public override void RefreshComponents()
        {
            base.RefreshComponents();

            this.ShowFriendsList();
        }

        public void SetActive2(bool isHold)
        {
            this.holdInput = isHold;

            if (null != (this.list))
            {
                // Forwards the hold flag to the list, when one exists.
                this.list.GetRequiredComponent(isHold);
            }
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        protected override void NotifyReady()
        {
            base.NotifyReady();

            base.View().WindowComponent().OnLoadComplete += HandleLoadComplete;

            base.View().SetEnabled(false);
            // Attached but disabled, so input is blocked until HandleLoadComplete runs.
            base.View().SetAttached(true);

            this.list = UnityComponentHelper.FindComponent<DialogueFriendsListBase>(((Table<WidgetWindow, WidgetWindowBase>)base.View()).B(), true);
            this.list.GetRequiredComponent(this.holdInput);

            base.View().WindowComponent().A(scope);
        }

        private void HandleLoadComplete(object sender, System.EventArgs e)
        {
            // Unsubscribes first so the handler runs only once per subscription.
            base.View().WindowComponent().OnLoadComplete -= HandleLoadComplete;

            UpdateFriends(this.option, this.data);
            base.View().SetEnabled(true);
        }

        private void ShowFriendsList()
        {
            if (null != this.list)
            {
                this.list.ShowFriends(this.option, this.data, this.command);
            }
        }
    }
}
