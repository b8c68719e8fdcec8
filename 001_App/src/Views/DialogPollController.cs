/*
 * Wraps the poll dialog view around one PollFeedbackData. The constructor loads the view.
 * NotifyReady enables and attaches it, finds the poll dialogue component and its bridge, binds the
 * data to the bridge and loads the content items. View and Root forward to the dialogue once it
 * exists. Dispose also disposes the data it was given.
 */
using App.Actions;
using Features;
using Life.Unity.Utility;
using UnityEngine;

namespace Views
{
	public sealed class DialogPollController : WidgetBase
	{
		private PollFeedbackData data;
		private ApplicationViewMonoBehaviour.DialoguePollBase dialogue;
		private ApplicationViewMonoBehaviour.BridgePollDataBase bridge;

		public DialogPollController(ContactPresenter presenter, PollFeedbackData data, string viewPath) : base(presenter)
		{
			this.data = data;
			this.LoadView(viewPath);
		}

		public override void Dispose()
		{
			this.dialogue = null;
			// The data handed to the constructor is disposed here, so callers lose it when the
			// dialog is disposed.
			this.data.Dispose();
			this.data = null;
			base.Dispose();
		}

		protected override void NotifyReady()
		{
			// The depth group is set before enabling and attaching, so the view appears in the
			// right group.
			base.View().WindowComponent().SetDepthGroup(scope);
			base.View().SetEnabled(true);
			base.View().SetAttached(true);
			this.dialogue = (base.View().FindComponent<ApplicationViewMonoBehaviour.DialoguePollBase>(false) as ApplicationViewMonoBehaviour.DialoguePollBase);
			this.bridge = UnityComponentHelper.FindComponent<ApplicationViewMonoBehaviour.BridgePollDataBase>(this.dialogue, true);
			// The bridge is searched for starting at the dialogue and receives the same data
			// object the poll handler later submits.
			this.bridge.BindFeedbackTarget(this.data);
			this.dialogue.GetContentItems();
		}

		public void View()
		{
			// Before NotifyReady the dialogue is null and this call does nothing.
			bool hasDialogue = null != this.dialogue;
			if (hasDialogue)
			{
				this.dialogue.GetContentItems();
			}
		}

		public void Root()
		{
			// Before NotifyReady the dialogue is null and this call does nothing.
			bool hasDialogue = null != this.dialogue;
			if (hasDialogue)
			{
				this.dialogue.GetChildDialogues();
			}
		}

		protected override bool HandleBack()
		{
			// Returns true, while both window controllers return false.
			return true;
		}
	}
}
