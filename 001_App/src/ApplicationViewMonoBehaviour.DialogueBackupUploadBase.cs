/*
 * Drives a backup upload dialogue that shows one of several state panels at a time. AssignFacade
 * registers the panels in activeStates and starts on the prompt. ApplyCustomData then switches
 * panels from incoming data, either a migration state or the status of a code request. Each Show
 * method hides the registered panels before activating its own, so AssignFacade has to run first
 * for that hiding to take effect.
 */
using System.Collections.Generic;
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueBackupUploadBase : LifeViewMonoBehaviour.DialogueBase
    {
        public GameObject DialoguePrompt;

        public GameObject DialoguePending;

        public GameObject DialogueCompleted;

        public GameObject DialogueFailed;

        public GameObject DialogueFailedAccount;

        public GameObject DialogueCodeRequestCompleted;

        public GameObject DialogueCodeRequestFailedSystem;

        public GameObject DialogueCodeRequestFailedAccount;

        /// <summary>
        /// Panels hidden by the Show methods; filled in AssignFacade.
        /// </summary>
        private List<GameObject> activeStates = new List<GameObject>();

        protected DialogueBackupUploadBase()
        {
        }

        public override void AssignFacade(App.Actions.ContactPresenter gameDataService)
        {
            base.AssignFacade(gameDataService);

            activeStates.Add(DialoguePrompt);
            activeStates.Add(DialoguePending);
            activeStates.Add(DialogueCompleted);
            activeStates.Add(DialogueFailed);
            activeStates.Add(DialogueCodeRequestCompleted);
            activeStates.Add(DialogueCodeRequestFailedSystem);
            activeStates.Add(DialogueCodeRequestFailedAccount);

            // The prompt is the starting panel, shown before children are processed.
            ShowPrompt();

            base.ProcessChildren();
        }

        public override void InitializeChildren()
        {
            foreach (LifeViewMonoBehaviour.WidgetLabelBase current in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
            {
                // GetPreloader is called on each label found under this dialogue before the base
                // initialization runs.
                current.GetPreloader();
            }
            base.InitializeChildren();
        }

        public override void ApplyCustomData(ViewCustomDataSet dataSet)
        {
            // A migration state takes precedence; the code-request status is read only when no
            // state entry is present.
            if (dataSet.Contains(Text2.Messages2.StateKey()))
            {
                Archive.MigrationState state = (Archive.MigrationState)dataSet[Text2.Messages2.StateKey()];
                // Pending, Completed and Failed each get their panel; any other state falls back
                // to the prompt.
                if (state != Archive.MigrationState.Pending)
                {
                    if (state != Archive.MigrationState.Completed)
                    {
                        if (state != Archive.MigrationState.Failed)
                        {
                            ShowPrompt();
                        }
                        else
                        {
                            ShowFailed();
                        }
                    }
                    else
                    {
                        ShowCompleted();
                    }
                }
                else
                {
                    ShowPending();
                }
            }
            else if (dataSet.Contains(Text2.Messages2.ReadStatusKey()))
            {
                Configuration.EventKind httpCode = (Configuration.EventKind)dataSet[Text2.Messages2.ReadStatusKey()];
                // The code is read with as, so a value that is not a string becomes null.
                string text = dataSet[Text2.Messages2.CodeKey()] as string;
                // Any status below 400 counts as success, as 200 would: the code goes into the bag
                // and InitializeChildren runs again so the label pass happens after it is stored.
                if ((int)httpCode < 400)
                {
                    GetPropertyBag().SetValue(Text2.Messages2.gS(), text);
                    InitializeChildren();
                    ShowCodeRequestCompleted();
                }
                else if (Configuration.EventKind.InternalServerError == httpCode)
                {
                    ShowCodeRequestFailedSystem();
                }
                else
                {
                    ShowCodeRequestFailedAccount();
                }
            }
            // The base handling runs after the panel switch in every case, including when neither
            // key is present.
            base.ApplyCustomData(dataSet);
        }

        /// <summary>
        /// Hides every registered panel, then activates only the prompt; the other Show methods
        /// follow the same pattern for their own panel.
        /// </summary>
        private void ShowPrompt()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialoguePrompt.SetActive(true);
        }

        private void ShowPending()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialoguePending.SetActive(true);
        }

        private void ShowCompleted()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialogueCompleted.SetActive(true);
        }

        private void ShowFailed()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialogueFailed.SetActive(true);
        }

        private void ShowCodeRequestCompleted()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialogueCodeRequestCompleted.SetActive(true);
        }

        private void ShowCodeRequestFailedSystem()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialogueCodeRequestFailedSystem.SetActive(true);
        }

        private void ShowCodeRequestFailedAccount()
        {
            foreach (GameObject current in activeStates)
            {
                current.SetActive(false);
            }
            DialogueCodeRequestFailedAccount.SetActive(true);
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            // Load start and completion are raised back to back right after the base finish step.
            base.RaiseLoadStarted();
            base.RaiseLoadCompleted();
        }
    }
}
