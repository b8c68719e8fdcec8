/*
 * Builds the quest reward dialogue for quest. AssignFacade clears the child list and binds quest
 * to every quest container and quest-giver icon found under this object, adding each as a child.
 * It then sets quest as the ObjectParameter of every custom-event button and fills ItemsGrid with
 * one row per entry from the Sockets of quest's container, as returned by FilterByScope.
 * Load-started is raised in AssignFacade and load-completed in NotifyFinished. ReleaseChildren
 * finds the same containers again, releases them and each row, then destroys the rows and resets
 * the scroll helper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Utility;
using App.Actions;
using Core;
using Handlers;

public partial class ApplicationViewMonoBehaviour
{
	/// <summary>
	/// Dialogues the reward quest base.
	/// </summary>
	public abstract class DialogueRewardQuestBase : DialogueQuestItemBase
	{
		/// <summary>
		/// The items grid.
		/// </summary>
		public UIRepositionGrid ItemsGrid;
		
		/// <summary>
		/// The prefab.
		/// </summary>
		public GameObject ItemPrefab;

		/// <summary>
		/// The reset scroll view helper.
		/// </summary>
		private UnityUIHelper.ResetScrollViewHelper scrollHelper;

		/// <summary>
		/// Init this instance.
		/// </summary>
		protected void Init()
		{
			// The helper exists only when ItemsGrid is set. ReleaseChildren resets it under the
			// same check, so Init must have run before it.
			if(null != ItemsGrid)
			{
				scrollHelper = new UnityUIHelper.ResetScrollViewHelper(
					UnityGameObjectHelper.FindParentComponent<UIScrollView>(
						ItemsGrid.gameObject, true));
			}
		}

		/// <summary>
		/// Assigns the specified facade.
		/// </summary>
		/// <param name="facade">Facade.</param>
		public override void AssignFacade(ContactPresenter facade)
		{
			// Clearing first keeps containers from an earlier assignment out of the child list.
			GetChildDialogues().Clear();
			base.AssignFacade(facade);
			// Each container is bound to quest before it is added, so it already holds the quest
			// when ProcessChildren runs.
			ApplicationViewMonoBehaviour.DialogueQuestContainerBase[] dialogueQuestContainers =  
				UnityGameObjectHelper.FindComponentsRecursively<ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(
					gameObject, true);
			foreach(ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainer in dialogueQuestContainers)
			{
				dialogueQuestContainer.BindQuest(quest);
				GetChildDialogues().Add(dialogueQuestContainer);
			}
			ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase[] dialogueQuestGiverIconContainers = 
				UnityGameObjectHelper.FindComponentsRecursively<ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase>(
					gameObject, true);
			foreach(ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase dialogueQuestGiverIconContainer in dialogueQuestGiverIconContainers)
			{
				dialogueQuestGiverIconContainer.BindQuest(quest);
				GetChildDialogues().Add(dialogueQuestGiverIconContainer);
			}
			LifeViewMonoBehaviour.ButtonCustomEventBase[] buttons = 
				UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(
					gameObject, true);
			foreach(LifeViewMonoBehaviour.ButtonCustomEventBase button in buttons)
			{
				// Buttons receive quest as their parameter but are not added as child dialogues.
				button.ObjectParameter = quest;
			}
			// PopulateRewards casts GetFacade() to reach the context, so it follows the base
			// assignment.
			PopulateRewards();
			RaiseLoadStarted();
			ProcessChildren();
		}

		/// <summary>
		/// Releases the children of this instance.
		/// </summary>
		public override void ReleaseChildren()
		{
			ApplicationViewMonoBehaviour.DialogueQuestContainerBase[] dialogueQuestContainers =  
				UnityGameObjectHelper.FindComponentsRecursively<ApplicationViewMonoBehaviour.DialogueQuestContainerBase>(
					gameObject, true);
			foreach(ApplicationViewMonoBehaviour.DialogueQuestContainerBase dialogueQuestContainer in dialogueQuestContainers)
			{
				dialogueQuestContainer.ReleaseChildren();
			}
			ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase[] dialogueQuestGiverIconContainers = 
				UnityGameObjectHelper.FindComponentsRecursively<ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase>(
					gameObject, true);
			foreach(ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase dialogueQuestGiverIconContainer in dialogueQuestGiverIconContainers)
			{
				dialogueQuestGiverIconContainer.ReleaseChildren();
			}
			if(null != ItemsGrid)
			{
				// Each row holds an item container and an info icon. Both are released before
				// DestroyChildren removes the rows.
				for(int i = 0; i < ItemsGrid.transform.childCount; i++)
				{
					UnityComponentHelper.FindComponentRecursively<DialogueRewardItemContainerBase>(
						ItemsGrid.transform.GetChild(i), true).ReleaseChildren();
					UnityComponentHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(
						ItemsGrid.transform.GetChild(i), true).ReleaseChildren();
				}
				ItemsGrid.DestroyChildren();
				scrollHelper.Reset();
			}
			base.ReleaseChildren();
		}

		/// <summary>
		/// Notifies that this instance has finished.
		/// </summary>
		protected override void NotifyFinished()
		{
			base.NotifyFinished();
			RaiseLoadCompleted();
		}

		/// <summary>
		/// Render the rewards.
		/// </summary>
		private void PopulateRewards()
		{
			// Entries come from the Sockets of quest's container, passed through FilterByScope
			// with the tracker's context.
			IEnumerable<MappedEntry> currencies = 
				ScopeExtensions.FilterByScope(quest.GetContainer().Sockets(), ((Configuration.TrackerBase)GetFacade()).Context());
			// The prefab is hidden before the loop, so this also happens when no entries follow.
			UnityUIHelper.HidePrefabs(new GameObject[] { ItemPrefab });
			foreach(MappedEntry currency in currencies)
			{
				GameObject item = UnityUIHelper.CreateChild(
					ItemsGrid.gameObject, ItemPrefab, false);
				DialogueRewardItemContainerBase dialogueRewardCurrencyContainer = UnityGameObjectHelper.FindComponentRecursively<DialogueRewardItemContainerBase>(item, true);
				GetChildDialogues().Add(dialogueRewardCurrencyContainer);
				LifeViewMonoBehaviour.DialogueInfoIconContainerBase dialogueInfoIconContainer = UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(item, true);
				// The icon name is acQ() followed by the DisplayName of the entry's parent.
				dialogueInfoIconContainer.SetIconName(Text2.Messages2.acQ() + currency.GetParent().DisplayName);
				GetChildDialogues().Add(dialogueInfoIconContainer);
				// The entry's Multiplier is stored in the item container's property bag under
				// Gx(). AssignFacade is not called on that container here.
				dialogueRewardCurrencyContainer.GetPropertyBag().SetValue(Text2.Messages2.Gx(), currency.Multiplier);
				item.SetActive(true);
				UnityUIHelper.MakePixelPerfect(item.transform);
			}
			// Reposition runs once after the loop, also when no rows were created.
			ItemsGrid.Reposition();
		}
	}
}
