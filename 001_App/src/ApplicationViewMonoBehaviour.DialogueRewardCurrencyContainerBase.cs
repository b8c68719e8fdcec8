/*
 * Shows a reward amount and currency icon: ShowReward stores the entry's Multiplier and the icon
 * string for its parent's display name, and AssignFacade signals load start and completion at
 * once.
 */
using Life.Unity.Utility;

using App.Actions;
using Handlers;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueRewardCurrencyContainerBase : LifeViewMonoBehaviour.DialogueBase {
		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);
			
			RaiseLoadStarted();
			RaiseLoadCompleted();
		}

		internal void ShowReward(MappedEntry context) {
			GetPropertyBag().SetValue(Text2.Messages2.LY(), context.Multiplier);
			GetPropertyBag().SetValue(Text2.Messages2.vc(), UnityUIHelper.GetIconString(context.GetParent().DisplayName));
		}
		#endregion
	}
}
