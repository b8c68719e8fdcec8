public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueHudBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// Raises load start and completion right after the base assignment, so the HUD reports
        /// loaded at once.
        /// </summary>
        public override void AssignFacade(App.Actions.ContactPresenter gameDataService)
        {
            base.AssignFacade(gameDataService);
            this.RaiseLoadStarted();
            this.RaiseLoadCompleted();
        }

        protected DialogueHudBase()
        {
        }
    }
}
