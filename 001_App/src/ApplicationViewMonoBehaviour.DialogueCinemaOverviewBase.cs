/*
 * Switches among four cinema windows, keeping one active at a time. AssignFacade registers the
 * windows, adds each nested dialogue other than itself as a child, raises load start and processes
 * children. Load completion is raised later from NotifyFinished.
 */
using Life.Unity.Utility;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueCinemaOverviewBase : LifeViewMonoBehaviour.DialogueBase
    {
        public GameObject WindowAvailable;

        public GameObject WindowExeeded;

        public GameObject WindowReward;

        public GameObject WindowWaiting;

        private readonly List<GameObject> windows = new List<GameObject>();

        protected DialogueCinemaOverviewBase()
        {
        }

        public override void AssignFacade(App.Actions.ContactPresenter gameDataService)
        {
            this.windows.Add(this.WindowAvailable);
            this.windows.Add(this.WindowExeeded);
            this.windows.Add(this.WindowReward);
            this.windows.Add(this.WindowWaiting);
            base.AssignFacade(gameDataService);

            foreach (LifeViewMonoBehaviour.DialogueBase current in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(this, true))
            {
                // The recursive search also returns this dialogue, so it is left out of its own
                // children.
                if ((Object)current != (Object)this)
                {
                    this.GetChildDialogues().Add(current);
                }
            }

            this.RaiseLoadStarted();

            this.ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            base.ReleaseChildren();
        }

        public new GameObject GetContentItems()
        {
            // Returns the first active window, or null when none is active.
            return this.windows.FirstOrDefault((GameObject o) => o.activeSelf);
        }

        public void ShowWindow(GameObject dialog)
        {
            foreach (GameObject current in this.windows)
            {
                // Each window other than dialog is hidden, so passing null hides all four.
                current.SetActive((Object)current == (Object)dialog);
            }
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            this.RaiseLoadCompleted();
        }
    }
}
