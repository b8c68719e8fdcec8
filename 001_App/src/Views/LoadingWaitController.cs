/*
 * Shows or hides a loading window; each request is recorded in isShown and applied to the window
 * only after the window's load completes.
 */
using System;
using App.Actions;
using static LifeViewMonoBehaviour;

namespace Views
{
    public sealed class LoadingWaitController : WidgetBase
    {
        private bool isLoaded;
        private bool isShown;

        public LoadingWaitController([NotNull] ContactPresenter stageContext, string argName)
            : base(stageContext)
        {
            LoadView(argName);
        }

        public void View()
        {
            isShown = true;
            if (isLoaded)
            {
                base.View().SetEnabled(true);
            }
        }

        public void Root()
        {
            isShown = false;
            if (isLoaded)
            {
                base.View().SetEnabled(false);
            }
        }

        protected override void NotifyReady()
        {
            // The window starts disabled until OnWindowLoaded applies isShown.
            base.View().SetEnabled(false);
            base.View().SetAttached(true);

            base.View().WindowComponent().OnLoadComplete += OnWindowLoaded;
            base.View().WindowComponent().A(scope);
            base.NotifyReady();
        }

        private void OnWindowLoaded(object o, EventArgs p)
        {
            // The handler removes itself, so the recorded state is applied only once.
            base.View().WindowComponent().OnLoadComplete -= OnWindowLoaded;
            isLoaded = true;
            // Applies the latest request made during loading; for example, calling View and then
            // Root before completion leaves the window disabled.
            base.View().SetEnabled(isShown);
        }
    }
}
