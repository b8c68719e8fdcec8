/*
 * Holds one quest for a row. On AssignFacade it shows the quest's description under the Gx
 * property, passes the quest as the row button's ObjectParameter, and signals load start and
 * completion at once.
 */
using UnityEngine;

using App.Scenes;
using App.Actions;
using Nodes;
using Core;

using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueQuestContainerBase : LifeViewMonoBehaviour.DialogueBase, IRowHandler {
		private TimedRecord quest;

		#region Properties
		/// <summary>
		/// Hides the base member of the same name and returns the quest set by BindQuest, which is
		/// null until then.
		/// </summary>
		public new TimedRecord GetContentItems() {
			return quest;
		}

		private void SetQuest(TimedRecord value) {
			quest = value;
		}
		#endregion

		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			base.AssignFacade(context);

			GetPropertyBag().SetValue(Text2.Messages2.Gx(), PlaceholderExtensions.ToPlaceholder(GetContentItems().GetContainer().Description, null));

			LifeViewMonoBehaviour.ButtonCustomEventBase button = UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true);
			if (null != button) {
				button.ObjectParameter = GetContentItems();
			}

			RaiseLoadStarted();
			RaiseLoadCompleted();
		}

		/// <summary>
		/// Must run before AssignFacade, which dereferences the quest.
		/// </summary>
		public void BindQuest(TimedRecord context) {
			SetQuest(context);
		}
		#endregion
	}
}
