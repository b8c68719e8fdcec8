/*
 * Shared base for quest item views. A quest arrives through BindQuest or ApplyCustomData and must
 * be set before AssignFacade, which throws otherwise. AssignFacade writes the title and body text
 * and adds the quest's Tags3 entries to PendingTasks. After the base call it binds the quest to
 * every nested quest container, quest-giver icon and custom-event button, and registers the
 * containers and icons as children. ReleaseChildren releases those same nested containers and
 * icons before the base release.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using App.Scenes;
using App.Actions;
using Core;
using Handlers;
using Nodes;

using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
	public abstract class DialogueQuestItemBase : LifeViewMonoBehaviour.DialogueBase, IRowHandler {
		#region Variables Declaration
		public bool UseOutro;
		protected TimedRecord quest;
		/// <summary>
		/// Property key for the title, which is always filled from the quest's Description.
		/// </summary>
		protected readonly String TitleKey = Text2.Messages2.Gx();
		protected readonly String DescriptionKey = Text2.Messages2.PQ();
		/// <summary>
		/// Suffix that WithDescriptionTag appends to text keys.
		/// </summary>
		public string DescriptionTag = Text2.Messages2.aCZ();
        #endregion

		#region Methods
		public override void AssignFacade(ContactPresenter context) {
			if (null == quest) {
				throw new InvalidOperationException(Text2.Messages2.acq());
			}

			// These steps run before base.AssignFacade. The child list is cleared there as well,
			// so the children added afterwards come from the searches below.
			PendingTasks.AddRange((IEnumerable<LinkedNode>)quest.GetContainer().Tags3());
			ApplyQuestText();
			GetChildDialogues().Clear();

			base.AssignFacade(context);

			var questContainers = UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestContainerBase>(gameObject, true);
			foreach (var questContainer in questContainers) {
				questContainer.BindQuest(quest);
			}

			GetChildDialogues().AddRange(questContainers);

			var questIconContainer = UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestGiverIconContainerBase>(gameObject, true);
			foreach (var iconContainer in questIconContainer) {
				iconContainer.BindQuest(quest);
			}

			GetChildDialogues().AddRange(questIconContainer);

			var buttons = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true);
			foreach (var button in buttons) {
				button.ObjectParameter = quest;
			}
		}

		public override void ReleaseChildren() {
			// Released in the order they were bound: quest containers first, then quest-giver
			// icons, which drop any pending texture request.
			var questContainers = UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestContainerBase>(gameObject, true);
			foreach(var questContainer in questContainers) {
				questContainer.ReleaseChildren();
			}

			var questIconContainer = UnityGameObjectHelper.FindComponentsRecursively<DialogueQuestGiverIconContainerBase>(gameObject, true);
			foreach (var iconContainer in questIconContainer) {
				iconContainer.ReleaseChildren();
			}
			
			base.ReleaseChildren();
		}

		/// <summary>
		/// Adds a load-completed signal after the base finishes, so finishing this dialogue also
		/// reports it as loaded.
		/// </summary>
		protected override void NotifyFinished() {
			base.NotifyFinished();
			RaiseLoadCompleted();
		}

		protected string WithDescriptionTag(string key) {
			// Example: key "q1" with DescriptionTag "_d" gives "q1_d".
			return key + DescriptionTag;
		}

		private void ApplyQuestText() {
			GetPropertyBag().SetValue(TitleKey, PlaceholderExtensions.ToPlaceholder(quest.GetContainer().Description, null));

			// The title always uses Description. UseOutro switches only the body text, to Title.
			if (UseOutro) {
                GetPropertyBag().SetValue(DescriptionKey, PlaceholderExtensions.ToPlaceholder(WithDescriptionTag(quest.GetContainer().Title), null));
			}
			else {
                GetPropertyBag().SetValue(DescriptionKey, PlaceholderExtensions.ToPlaceholder(WithDescriptionTag(quest.GetContainer().Description), null));
			}
		}

        public override void ApplyCustomData(Life.Unity.Model.ViewCustomDataSet context)
        {
            // When the key is present but the value is not a TimedRecord, the `as` cast sets quest
            // to null and the next AssignFacade throws.
            if (context.Contains(Text2.Messages2.iJ())) {
                quest = context[Text2.Messages2.iJ()] as TimedRecord;
            }

            base.ApplyCustomData(context);
        }

		public void BindQuest(TimedRecord context) {
			quest = context;
		}
		#endregion
	}
}
