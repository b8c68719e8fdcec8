/*
 * Titles a reward item row from a requirement node and signals load completion as soon as the
 * facade is assigned.
 */
using Life.Unity.Utility;

using Core;
using Sessions;
using App.Actions;
using Models;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueRewardItemContainerBase : LifeViewMonoBehaviour.DialogueBase {
		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);
			
			RaiseLoadStarted();
			RaiseLoadCompleted();
		}

		/// <summary>
		/// Component2 nodes use their offer localization tag, and all other nodes their
		/// Description. As a `new` member it runs only when called through this type.
		/// </summary>
		internal new void CollectViewData(RequirementNode context) {
            if (context is Component2) {
                GetPropertyBag().SetValue(Text2.Messages2.Gx(), PlaceholderExtensions.ToPlaceholder(UnityUIHelper.GetOfferLocalizationTag(context as Component2), null));
            } else {
                GetPropertyBag().SetValue(Text2.Messages2.Gx(), PlaceholderExtensions.ToPlaceholder(context.Description, null));
            }
		}
		#endregion
	}
}
