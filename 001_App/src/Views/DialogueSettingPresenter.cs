/*
 * Loads a settings window and forwards commands to the DialogueSettingBase component found on it.
 * The constructor stores the options and starts the load; NotifyReady attaches and enables the
 * window, applies the options and requests the content items. Each internal command calls one
 * component method, and does nothing while the component is unset, that is, before NotifyReady or
 * after Dispose.
 */
using static ApplicationViewMonoBehaviour;
using App.Actions;
using static LifeViewMonoBehaviour;

namespace Views
{
    public sealed class DialogueSettingPresenter : WidgetBase
    {
        private DialogueSettingBase settingDialogue;
        /// <summary>
        /// Kept from the constructor until NotifyReady passes it to the component's
        /// ApplyImprintSettings.
        /// </summary>
        private DialogueSettingOptions options;

        public DialogueSettingPresenter([NotNull] ContactPresenter stageContext, DialogueSettingOptions settingInfo, string argName)
            : base(stageContext)
        {
            options = settingInfo;
            LoadView(argName);
        }

        public override void Dispose()
        {
            // Clearing the component first turns every later command into a no-op.
            settingDialogue = null;
            base.Dispose();
        }

        protected override void NotifyReady()
        {
            base.View().WindowComponent().A(scope);
            base.View().SetEnabled(true);
            base.View().SetAttached(true);
            this.settingDialogue = base.View().FindComponent<DialogueSettingBase>(false) as DialogueSettingBase;
            this.settingDialogue.ApplyImprintSettings(options);
            this.settingDialogue.GetContentItems();
        }

        /// <summary>
        /// SettingsMenuFlow calls this to request the content items again: for the TV button, after
        /// opening the link and after an accepted name.
        /// </summary>
        internal void View()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.GetContentItems();
            }
        }

        internal void Root()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.GetChildDialogues();
            }
        }

        internal void OpenPanel()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.ProcessChildren();
            }
        }

        internal void ClosePanel()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.RaiseLoadStarted();
            }
        }

        internal void ResetPanel()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.RaiseLoadCompleted();
            }
        }

        /// <summary>
        /// SettingsMenuFlow.SubmitName calls this before it sends the NameMessage.
        /// </summary>
        internal void SaveSettings()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.GetCategoryDefinitions();
            }
        }

        internal void ClearSettings()
        {
            if (null != this.settingDialogue)
            {
                this.settingDialogue.OnLoadFinishing();
            }
        }

        #region Nested type: DialogueSettingOptions

        /// <summary>
        /// Carries the single isEnabled flag passed to ApplyImprintSettings.
        /// </summary>
        public struct DialogueSettingOptions
        {
            public bool isEnabled;
        }

        #endregion
    }
}
