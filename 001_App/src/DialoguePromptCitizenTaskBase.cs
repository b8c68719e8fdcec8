/*
 * Shows a citizen task offer passed in through SetOffer or IDialoguePrompt. The bonus's
 * description goes into the property bag, disabled bindings become charge rows in ItemsGrid, and
 * the bonus's scope-filtered inputs become reward rows in RewardItemsGrid. Each row is a prefab
 * clone whose amount container is registered as a child dialogue. NotifyFinished then repositions
 * the grids and raises load-completed. ReleaseChildren forgets the offer and releases the rows;
 * reward rows are destroyed there, and charge rows only when the next build clears ItemsGrid.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Life.Unity.Utility;

using Algorithms;
using App.Actions;
using Configuration;
using Core;
using Game2;
using Handlers;
using Nodes;
using Sessions;
using Text2;

public partial class LifeViewMonoBehaviour
{
public abstract class DialoguePromptCitizenTaskBase : DialoguePromptBase, IDialoguePrompt
{
	#region Fields

    public UIRepositionGrid ChargeItemsRootGrid;

    public UIRepositionGrid RewardItemsRootGrid;
    public UIRepositionGrid RewardItemsGrid;
    public GameObject RewardItemPrefab;

    /// <summary>
    /// Set by SetOffer and cleared by ReleaseChildren. AssignFacade reads it, so SetOffer must be
    /// called first.
    /// </summary>
    protected Unit citizenOffer;
    protected QuantifiedNode rewardRootItem;

	#endregion

	#region Methods

	public override void AssignFacade (ContactPresenter cacheContext)
	{
		base.AssignFacade (cacheContext);

        if (null != citizenOffer)
        {
            GetContentItems();
        }


        // The format from TaskDescriptionFormat receives the bonus's Description as its one
        // argument, and the result is stored as a placeholder.
        GetPropertyBag().SetValue(Messages2.TaskDescription(), PlaceholderExtensions.ToPlaceholder(string.Format(Messages2.TaskDescriptionFormat(), ((RequirementNode)citizenOffer.GetBonus()).Description), null));

        
		RaiseLoadStarted ();
		ProcessChildren ();
	}

    public void SetOffer(Unit offer, QuantifiedNode rewardRoot = null)
    {
        citizenOffer = offer;
        rewardRootItem = rewardRoot;
    }

    void IDialoguePrompt.SetSubject(Unit offer, QuantifiedNode target) { SetOffer(offer, target); }

	public override void ReleaseChildren ()
	{
        citizenOffer = null;

        if (null != ItemsGrid)
        {
            for (int i = 0; i < ItemsGrid.transform.childCount; i++)
            {
                ItemsGrid.transform.GetChild(i).FindComponent<DialoguePromptAmountContainerBase>(true).ReleaseChildren();
            }
        }

        if (null != RewardItemsGrid)
        {
            for (int i = 0; i < RewardItemsGrid.transform.childCount; i++)
            {
                RewardItemsGrid.transform.GetChild(i).FindComponent<DialoguePromptAmountContainerBase>(true).ReleaseChildren();
            }
            RewardItemsGrid.DestroyChildren();
        }

		base.ReleaseChildren ();
	}

	#endregion



	#region implemented abstract members of DialogueBase

	protected override void NotifyFinished()
	{
        base.NotifyFinished();

        // Grids are repositioned only after base.NotifyFinished has run, and load-completed is
        // raised last.
        if (null != RewardItemsRootGrid)
        {
            RewardItemsRootGrid.Reposition();
        }
        
        if (null != RewardItemsGrid)
        {
            RewardItemsGrid.Reposition();
        }
        
        if (null != ItemsGrid)
        {
            ItemsGrid.Reposition();
        }

        RaiseLoadCompleted();
	}

	#endregion

    /// <summary>
    /// Virtual, so a subclass can replace how rows are built. Each section is skipped unless its
    /// root grid, grid and prefab are all set.
    /// </summary>
    protected virtual void GetContentItems()
    {
        UIRepositionGrid rootGrid = ChargeItemsRootGrid;
        UIRepositionGrid grid = ItemsGrid;
        GameObject prefab = ItemPrefab;

        if (null != rootGrid && null != grid && null != prefab)
        {
            UnityUIHelper.HidePrefabs(prefab);

            // Clearing before building keeps a repeated AssignFacade from doubling the rows.
            grid.DestroyChildren();

            Int32 count = 0;
            // Only disabled bindings get a row, showing their spent amount; rows are named "[1]",
            // "[2]" in order.
            foreach (var charge in Enumerables.Where(citizenOffer.bindings, d => d.IsDisabled()))
            {
                GameObject window = UnityUIHelper.CreateChild(grid.gameObject, prefab, false);
                window.name = string.Format("[{0}]", ++count);
                window.SetActive(true);
                UnityUIHelper.MakePixelPerfect(window.transform);

                DialoguePromptAmountContainerBase container = window.FindComponent<DialoguePromptAmountContainerBase>(true);
                container.SetAmount(charge.spent, charge.GetNode());
                this.GetChildDialogues().Add(container);
            }
            grid.Reposition();
        }

        UIRepositionGrid rewardRootGrid = RewardItemsRootGrid;
        UIRepositionGrid rewardGrid = RewardItemsGrid;
        GameObject rewardPrefab = RewardItemPrefab;

        if (null != rewardRootGrid && null != rewardGrid && null != rewardPrefab)
        {
            UnityUIHelper.HidePrefabs(rewardPrefab);

            rewardGrid.DestroyChildren();

            // The facade must be a TrackerBase. Inputs outside its context's scope are dropped
            // before any rows are made.
            IEnumerable<MappedEntry> rewards = ScopeExtensions.FilterByScope(citizenOffer.GetBonus().Inputs(), ((TrackerBase)this.GetFacade()).Context());
            Boolean hasRewards = false;
            Int32 rewardCount = 0;
            foreach (var reward in rewards)
            {
                hasRewards = true;

                GameObject rewardItem = UnityUIHelper.CreateChild(rewardGrid.gameObject, rewardPrefab, false);
                rewardItem.name = string.Format("[{0}]", ++rewardCount);
                rewardItem.SetActive(true);
                UnityUIHelper.MakePixelPerfect(rewardItem.transform);

                DialoguePromptAmountContainerBase rewardContainer = rewardItem.FindComponent<DialoguePromptAmountContainerBase>(true);
                rewardContainer.SetAmount(reward.Multiplier, reward.GetParent());
                this.GetChildDialogues().Add(rewardContainer);
            }

            // The reward root is hidden when no input survives the scope filter; for example, zero
            // inputs in scope leave hasRewards false.
            UnityUIHelper.SetActive(rewardRootGrid.gameObject, hasRewards);
        }
    }
}
}
