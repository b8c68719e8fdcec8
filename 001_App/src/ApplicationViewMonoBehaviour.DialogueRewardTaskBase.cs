using System;
using System.Linq;
using Life.Unity.Model;
using UnityEngine;
using Life;
using Life.Model;
using Life.Unity.Utility;
using App.Actions;
using Core;
using Handlers;
using Nodes;

public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Dialogues the reward task base.
    /// </summary>
    public abstract class DialogueRewardTaskBase : LifeViewMonoBehaviour.DialogueBase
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
		/// The title tag.
		/// </summary>
		public string TitleTag = Text2.Messages2.aCy();

		/// <summary>
		/// The description tag.
		/// </summary>
		public string DescriptionTag = Text2.Messages2.aCZ();

		/// <summary>
		/// The task data.
		/// </summary>
		protected TimedRecord TaskData;

		/// <summary>
		/// The reward data.
		/// </summary>
		protected GroupRecord RewardData;

		/// <summary>
		/// The reset scroll view helper.
		/// </summary>
		private UnityUIHelper.ResetScrollViewHelper scrollHelper;

		/// <summary>
		/// Init this instance.
		/// </summary>
        protected void Init()
        {
			// The scroll helper exists only when ItemsGrid is assigned, and ReleaseChildren resets
			// it under the same check.
			if(null != ItemsGrid)
			{
	            scrollHelper = new UnityUIHelper.ResetScrollViewHelper(UnityGameObjectHelper.FindParentComponent<UIScrollView>(ItemsGrid.gameObject, true));
			}
        }

		/// <summary>
		/// Assigns the specified facade.
		/// </summary>
		/// <param name="facade">Facade.</param>
		public override void AssignFacade(ContactPresenter facade)
		{
			GetChildDialogues().Clear();
			// ApplyTexts runs before the base assignment and reads RewardData, which
			// ApplyCustomData may have left null; then no texts are set.
			ApplyTexts();
			base.AssignFacade(facade);
			PopulateRewards();
			RaiseLoadStarted();
			ProcessChildren();
		}

		/// <summary>
		/// Releases the children of this instance.
		/// </summary>
        public override void ReleaseChildren()
        {
			if(null != ItemsGrid)
			{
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
		/// Applies the specified custom data.
		/// </summary>
		/// <param name="arg">Argument.</param>
		public override void ApplyCustomData(Life.Unity.Model.ViewCustomDataSet arg)
		{
			// Absent keys leave the fields unchanged. A value of the wrong type becomes null
			// through the as cast.
			if(arg.Contains(Text2.Messages2.iJ()))
			{
				TaskData = arg[Text2.Messages2.iJ()] as TimedRecord;
			}
			if(arg.Contains(Text2.Messages2.im()))
			{
				RewardData = arg[Text2.Messages2.im()] as GroupRecord;
			}
			base.ApplyCustomData(arg);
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
        /// Render the information about task.
        /// </summary>
		private void ApplyTexts()
		{
			if(null == RewardData)
			{
				return;
			}
			// Placeholder keys are built by appending the tag to the description. For example,
			// Description "D" with TitleTag "T" gives "DT".
			GetPropertyBag().SetValue(Text2.Messages2.ht(), PlaceholderExtensions.ToPlaceholder(RewardData.Description + TitleTag, null));
			GetPropertyBag().SetValue(Text2.Messages2.PQ(), PlaceholderExtensions.ToPlaceholder(RewardData.Description + DescriptionTag, null));
			GetPropertyBag().SetValue(Text2.Messages2.aCx(), RewardData.Minimum);
			GetPropertyBag().SetValue(Text2.Messages2.aCU(), RewardData.Maximum);
		}

		/// <summary>
		/// Render the rewards.
		/// </summary>
		private void PopulateRewards()
		{
			UnityUIHelper.HidePrefabs(new GameObject[] { ItemPrefab });
			// Without reward data only the template is hidden, and the grid is not repositioned.
			if(null != this.RewardData)
			{
				foreach(MappedEntry currency in 
					ScopeExtensions.FilterByScope(this.RewardData.GetLinkedNodes(), ((Configuration.TrackerBase)GetFacade()).Context()))
				{
					GameObject item = UnityUIHelper.CreateChild(
						ItemsGrid.gameObject, ItemPrefab, false);
					DialogueRewardItemContainerBase rewardItemContainer = 
						UnityGameObjectHelper.FindComponentRecursively<DialogueRewardItemContainerBase>(item, true);
					GetChildDialogues().Add(rewardItemContainer);
					LifeViewMonoBehaviour.DialogueInfoIconContainerBase dialogueInfoIconContainer = 
						UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(item, true);
					dialogueInfoIconContainer.SetIconName(Text2.Messages2.acQ() + currency.GetParent().DisplayName);
					GetChildDialogues().Add(dialogueInfoIconContainer);
					rewardItemContainer.GetPropertyBag().SetValue(
						Text2.Messages2.Gx(), currency.Multiplier);
					// The facade is assigned only after the row's property bag holds the
					// multiplier.
					rewardItemContainer.AssignFacade(GetFacade());
					item.SetActive(true);
					UnityUIHelper.MakePixelPerfect(item.transform);
				}
				ItemsGrid.Reposition();
			}
		}
    }
}
