/*
 * Switches a rating poll among three windows (the poll, neutral feedback and negative feedback)
 * and keeps one active at a time. It also stores the feedback text and email address typed into
 * the UI inputs, which the hiding accessors return.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using App.Actions;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueRatingPollBase : LifeViewMonoBehaviour.DialogueBase {
	    #region Variables Declaration
        public GameObject WindowPoll;
        public GameObject WindowFeedbackNeutral;
        public GameObject WindowFeedbackNegative;

		/// <summary>
		/// Filled by AssignFacade; until then ActivateOnly has nothing to act on.
		/// </summary>
		private readonly List<GameObject> windows = new List<GameObject>();

		private String feedbackValue;
		private String emailAddress;
		#endregion

		#region Properties
		public new String GetContentItems() {
			return feedbackValue;
		}

		private void SetFeedbackValue(String value) {
			feedbackValue = value;
		}

		public new String GetChildDialogues() {
			return emailAddress;
		}

		private void SetEmailAddress(String value) {
			emailAddress = value;
		}
		#endregion

		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);

			windows.Add(WindowPoll);
			windows.Add(WindowFeedbackNeutral);
			windows.Add(WindowFeedbackNegative);

            // Called through base because this class's own RaiseLoadStarted shows the negative
            // feedback window instead of signalling load.
            base.RaiseLoadStarted();
            RaiseLoadCompleted();
        }

		public override void ReleaseChildren() {
			base.ReleaseChildren();
		}

        public new void GetCategoryDefinitions() {
			ActivateOnly(WindowPoll);
		}

        public new void ProcessChildren() {
            ActivateOnly(WindowFeedbackNeutral);
		}

        public new void RaiseLoadStarted() {
            ActivateOnly(WindowFeedbackNegative);
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		public void HandleFeedbackValueChanged() {
			// UIInput.current is the input raising the change event; its text becomes the feedback
			// value that GetContentItems returns.
			SetFeedbackValue(UIInput.current.value);
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		public void HandleEMailAddressChanged() {
			// Read back through GetChildDialogues.
			SetEmailAddress(UIInput.current.value);
		}

		/// <summary>
		/// Every window that differs from the argument is deactivated; passing one that is not in
		/// the list hides them all.
		/// </summary>
		private void ActivateOnly(GameObject window) {
			foreach (GameObject child in windows) {
				child.SetActive(child == window);
			}
		}
		#endregion
	}
}
