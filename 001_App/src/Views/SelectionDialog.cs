/*
 * A widget that shows NodeGroup2 items through an IBatchHandler on its loaded view. NotifyReady
 * hands the items to the handler and keeps the window disabled until loading completes. SelectItem
 * calls made before the view exists are queued as closures and run, in order, by
 * HandleLoadComplete, which then clears the queue and enables the window.
 */
using System.Collections.Generic;

using Algorithms;
using Logging;
using App.Actions;

namespace Views
{
    public class SelectionDialog : WidgetBase
    {
        protected readonly ISession owner;
        protected readonly string title;
        private ICollection<Nodes.NodeGroup2> items;
        /// <summary>
        /// Selections waiting for the view; filled only while base.View() is null.
        /// </summary>
        private List<System.Action> pendingActions = new List<System.Action>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectionDialog(ISession rootView, ICollection<Nodes.NodeGroup2> sourceUsers, string bgmGroup)
            : base(rootView.GetName())
        {
            this.owner = rootView;
            this.items = sourceUsers;
            this.title = bgmGroup;

            base.LoadView(this.title);
        }

        public void SelectItem(Nodes.NodeGroup2 data)
        {
            if (base.View() == null)
            {
                // The handler is looked up when the closure runs, since no view exists yet.
                this.pendingActions.Add(() =>
                {
                    var view = base.View().FindComponent<App.Scenes.IBatchHandler>(false) as App.Scenes.IBatchHandler;

                    view.SelectItem(data);
                });
                return;
            }

            var view2 = base.View().FindComponent<App.Scenes.IBatchHandler>(false) as App.Scenes.IBatchHandler;

            view2.SelectItem(data);
        }

        /// <summary>
        /// オーバーライド
        /// </summary>
        protected override void NotifyReady()
        {
            base.NotifyReady();

            base.View().WindowComponent().OnLoadComplete += HandleLoadComplete;

            base.View().SetEnabled(false);
            base.View().SetAttached(true);

            var view = base.View().FindComponent<App.Scenes.IBatchHandler>(false) as App.Scenes.IBatchHandler;

            // Items are set before loading completes, so queued selections run against a filled
            // list.
            view.SetItems(this.items);

            base.View().WindowComponent().A(scope);
        }

        protected void View()
        {
            if (this.owner is App.Scenes.ViewNavigator)
            {
                (this.owner as App.Scenes.ViewNavigator).GetTag();
            }
        }

        private void HandleLoadComplete(object sender, System.EventArgs e)
        {
            // Unsubscribes first so the queue is replayed only once per subscription.
            base.View().WindowComponent().OnLoadComplete -= HandleLoadComplete;

            foreach (System.Action action in this.pendingActions)
            {
                action();
            }
            // Cleared after the replay so the same selection is not applied twice.
            this.pendingActions.Clear();

            base.View().SetEnabled(true);
        }
    }
}
