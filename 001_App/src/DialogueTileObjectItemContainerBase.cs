/*
 * Fills the property bag for a tile object. SetItem keeps the item as a MapItem. After the base
 * has set the title, amount and name, AssignFacade adds a summary, the footprint's level, title
 * and build times, and numbered cost entries. It then hands the footprint to every definition icon
 * container and loads those containers as child dialogues. AddItemProperties builds each key as
 * Prefix plus a message key, and cost keys add a group key, a 1-based index and a suffix. A
 * non-empty prefix therefore keeps one item's keys apart from another's.
 */
using System;
using System.Collections.Generic;

using Life.Unity.Utility;

using App.Actions;
using Configuration;
using Core;
using Handlers;
using Nodes;
using Sessions;
using Text2;

public partial class LifeViewMonoBehaviour
{
public abstract class DialogueTileObjectItemContainerBase : DialogueRootItemContainerBase
{
    #region Fields

    private MapItem tileObject;

    #endregion
	
	#region Methods

    public override void AssignFacade(ContactPresenter cacheContext)
    {
        base.AssignFacade(cacheContext);

        // The summary is the footprint's root level for the tile object's parent, read through a
        // MessageBase cast.
        GetPropertyBag().SetValue(
                Messages2.Summary(),
                tileObject.GetFootprint().GetRootLevel(((MessageBase)tileObject).GetParent()));

        // An empty prefix writes the keys unprefixed for this tile object's own footprint.
        AddItemProperties(tileObject.GetFootprint(), string.Empty);
        foreach (DialogueDefinitionIconContainerBase component in this.FindComponentsRecursively<DialogueDefinitionIconContainerBase>(true))
        {
            // The footprint must be a RequirementNode for this cast to succeed.
            component.CollectViewData((RequirementNode)tileObject.GetFootprint());
            GetChildDialogues().Add(component);
        }
        
        ProcessChildren();
    }

    public override void SetItem(QuantifiedNode item, Int64 AmountToReserve)
    {
        // An item that is not a MapItem leaves tileObject null. It is stored before base.SetItem
        // so that it is in place by AssignFacade.
        tileObject = (object)item as MapItem;
        base.SetItem(item, AmountToReserve);
    }

    protected void AddItemProperties(Block item, String Prefix)
    {
        // Opacity and Scale are each written twice: as raw seconds, and cast to int as time
        // strings.
        this.GetPropertyBag().SetValue(Prefix + Messages2.Level(), item.Level);
        this.GetPropertyBag().SetValue(Prefix + Messages2.Title(), PlaceholderExtensions.ToPlaceholder(((RequirementNode)item).Description, null));
        this.GetPropertyBag().SetValue(Prefix + Messages2.BuildTimeText(), UnityUIHelper.GetTimeString((int)item.Opacity));
        this.GetPropertyBag().SetValue(Prefix + Messages2.ExtendedBuildTimeText(), UnityUIHelper.GetTimeString((int)item.Scale));
        this.GetPropertyBag().SetValue(Prefix + Messages2.BuildTimeSeconds(), item.Opacity);
        this.GetPropertyBag().SetValue(Prefix + Messages2.ExtendedBuildTimeSeconds(), item.Scale);

         
        List<MappedEntry> costs;

        SceneNode sceneNode = (object)item as SceneNode;
        if (null != sceneNode)
        {
            // Base costs come only from scene nodes. The owner's entries, filtered by the
            // TrackerBase facade's context, each get quantity, name and icon keys.
            costs = new List<MappedEntry>(ScopeExtensions.FilterByScope(sceneNode.GetOwner(), ((TrackerBase)this.GetFacade()).Context()));
            // Indexes start at 1, so with two entries the second yields Prefix + BaseCostPrefix +
            // "2" + QuantitySuffix.
            for (int index = 1; index <= costs.Count; index++)
            {
                MappedEntry reward = costs[index - 1];
                this.GetPropertyBag().SetValue(Prefix + Messages2.BaseCostPrefix() + index + Messages2.QuantitySuffix(), reward.Multiplier);
                this.GetPropertyBag().SetValue(Prefix + Messages2.BaseCostPrefix() + index + Messages2.NameSuffix(), PlaceholderExtensions.ToPlaceholder(reward.GetParent().Description, null));
                this.GetPropertyBag().SetValue(Prefix + Messages2.BaseCostPrefix() + index + Messages2.IconSuffix(), UnityUIHelper.GetIconString(reward.GetParent().DisplayName));
            }

            
            this.GetPropertyBag().SetValue(Prefix + Messages2.BaseCostTimeText(), UnityUIHelper.GetTimeString((int)sceneNode.Opacity2));
            this.GetPropertyBag().SetValue(Prefix + Messages2.ExtendedBaseCostTimeText(), UnityUIHelper.GetTimeString((int)sceneNode.Offset));
            this.GetPropertyBag().SetValue(Prefix + Messages2.BaseCostTimeSeconds(), sceneNode.Opacity2);
            this.GetPropertyBag().SetValue(Prefix + Messages2.ExtendedBaseCostTimeSeconds(), sceneNode.Offset);
        }
        
        // Children and targets share one numbered list, with targets after children; for example,
        // 2 children and 1 target give indexes 1 to 3.
        costs = new List<MappedEntry>(ScopeExtensions.FilterByScope(item.ResolveChildren(), ((TrackerBase)this.GetFacade()).Context()));
        costs.AddRange(ScopeExtensions.FilterByScope(item.ResolveTargets(), ((TrackerBase)this.GetFacade()).Context()));
        for (int index = 1; index <= costs.Count; index++)
        {
            MappedEntry reward = costs[index - 1];
            this.GetPropertyBag().SetValue(Prefix + Messages2.ConstructionCostPrefix() + index + Messages2.QuantitySuffix(), reward.Multiplier);
            this.GetPropertyBag().SetValue(Prefix + Messages2.ConstructionCostPrefix() + index + Messages2.IconSuffix(), UnityUIHelper.GetIconString(reward.GetParent().DisplayName));
        }

        // Sources, then groups, form the upgrade list, which is numbered from 1 again.
        costs = new List<MappedEntry>(ScopeExtensions.FilterByScope(item.ResolveSources(), ((TrackerBase)this.GetFacade()).Context()));
        costs.AddRange(ScopeExtensions.FilterByScope(item.ResolveGroups(), ((TrackerBase)this.GetFacade()).Context()));
        for (int index = 1; index <= costs.Count; index++)
        {
            MappedEntry reward = costs[index - 1];
            this.GetPropertyBag().SetValue(Prefix + Messages2.UpgradeCostPrefix() + index + Messages2.QuantitySuffix(), reward.Multiplier);
            this.GetPropertyBag().SetValue(Prefix + Messages2.UpgradeCostPrefix() + index + Messages2.IconSuffix(), UnityUIHelper.GetIconString(reward.GetParent().DisplayName));
        }
        
        // Refs, then the requirement's secondary nodes, form the worker list. Each list restarts
        // at 1, and the group key keeps entries with the same index apart.
        costs = new List<MappedEntry>(ScopeExtensions.FilterByScope(item.ResolveRefs(), ((TrackerBase)this.GetFacade()).Context()));
        costs.AddRange(ScopeExtensions.FilterByScope(((RequirementNode)item).GetSecondaryNodes(), ((TrackerBase)this.GetFacade()).Context()));
        for (int index = 1; index <= costs.Count; index++)
        {
            MappedEntry reward = costs[index - 1];
            this.GetPropertyBag().SetValue(Prefix + Messages2.WorkerCostPrefix() + index + Messages2.QuantitySuffix(), reward.Multiplier);
            this.GetPropertyBag().SetValue(Prefix + Messages2.WorkerCostPrefix() + index + Messages2.IconSuffix(), UnityUIHelper.GetIconString(reward.GetParent().DisplayName));
        }
    }

	#endregion

	
}
}
