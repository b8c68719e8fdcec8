/*
 * A widget wrapper around a DialogueRatingPollBase view loaded by name in the constructor.
 * NotifyReady configures the loaded view, stores the poll component in pollView and calls
 * GetCategoryDefinitions on it. ShowView, ConfirmView and DismissView forward to that component
 * and do nothing before it is found. View() and Root() hide the base members and return the
 * component's text values, or an empty string when the component or its value is missing.
 */
using Game2;

namespace Views
{
    public sealed class RatingPollDialog : global::App.Actions.WidgetBase
    {
        ApplicationViewMonoBehaviour.DialogueRatingPollBase pollView;

        public new string View()
        {
            if ((null != pollView) && (pollView.GetContentItems() != null))
            {
                return pollView.GetContentItems();
            }
            return string.Empty;
        }

        public new string Root()
        {
            if ((null != pollView) && (pollView.GetChildDialogues() != null))
            {
                return pollView.GetChildDialogues();
            }
            return string.Empty;
        }

        public RatingPollDialog(global::App.Actions.ContactPresenter presenter, string viewName)
            : base(presenter)
        {
            this.LoadView(viewName);
        }

        public override void Dispose()
        {
            // Clearing the reference first turns later forwarding calls into no-ops and makes
            // View() and Root() return empty strings.
            pollView = null;
            base.Dispose();
        }

        protected override void NotifyReady()
        {
            base.View().B().A(scope);
            base.View().c(true);
            base.View().B(true);

            pollView = base.View().A<ApplicationViewMonoBehaviour.DialogueRatingPollBase>(false) as ApplicationViewMonoBehaviour.DialogueRatingPollBase;
            pollView.GetCategoryDefinitions();
        }

        public void ShowView()
        {
            if (null != pollView)
            {
                pollView.GetCategoryDefinitions();
            }
        }

        public void ConfirmView()
        {
            if (null != pollView)
            {
                pollView.ProcessChildren();
            }
        }

        public void DismissView()
        {
            if (null != pollView)
            {
                pollView.RaiseLoadStarted();
            }
        }
    }
}
