/*
 * Builds the level-up reward dialogue from LevelUpData and the tracker's context. AssignFacade
 * clears the child list and calls the base. PopulateLevelUpItems then fills ItemsGrid with one
 * ItemPrefab row per reward linked from LevelUpData, and PopulateUnlockedItems fills
 * UnlockedItemsGrid with one icon row per qualifying item definition. Every created container and
 * every particle container under this object is added to GetChildDialogues before ProcessChildren
 * runs. RaiseLoadStarted in AssignFacade pairs with RaiseLoadCompleted in NotifyFinished.
 * ReleaseChildren releases these containers before destroying the rows. LevelUpData must be set
 * through ApplyCustomData before AssignFacade, or no level-up rewards are shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Life.Unity.Utility;
using System;
using Algorithms;
using App.Actions;
using Core;
using Handlers;
using Models;
using Sessions;

public partial class ApplicationViewMonoBehaviour
{
	/// <summary>
	/// Dialogues the reward level up base.
	/// </summary>
	public abstract partial class DialogueRewardLevelUpBase : LifeViewMonoBehaviour.DialogueBase
	{
		/// <summary>
		/// Init this instance.
		/// </summary>
		protected void Init()
		{
			// The scroll helper exists only when UnlockedItemsGrid is set. ReleaseChildren calls
			// Reset on it under the same check, so Init must have run before ReleaseChildren on a
			// dialogue with an unlocked grid.
			if(null != UnlockedItemsGrid)
			{
				scrollHelper = new UnityUIHelper.ResetScrollViewHelper(
					UnityGameObjectHelper.FindParentComponent<UIScrollView>(
						UnlockedItemsGrid.gameObject, true));
			}
		}

		/// <summary>
		/// Assigns the specified facade.
		/// </summary>
		/// <param name="facade">Facade.</param>
		public override void AssignFacade(ContactPresenter facade)
		{
			// Clearing first drops the containers of an earlier assignment, so the list holds only
			// those created during this call.
			GetChildDialogues().Clear();
			base.AssignFacade(facade);
			// Both populate steps cast GetFacade() to reach the context, so they come after the
			// base assignment.
			PopulateLevelUpItems();
			PopulateUnlockedItems();
			// Particle containers anywhere under this dialogue, including inactive ones when the
			// flag is passed as true, join the same child list after the reward containers.
			LifeViewMonoBehaviour.DialogueParticleContainerBase[] dialogueParticleContainers =
				UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueParticleContainerBase>(
					this, true);
			GetChildDialogues().AddRange(dialogueParticleContainers);
			// Load-started is raised here, while load-completed is raised only in NotifyFinished,
			// so the two bracket the processing of the child dialogues.
			RaiseLoadStarted();
			ProcessChildren();
		}

		/// <summary>
		/// Releases the children of this instance.
		/// </summary>
		public override void ReleaseChildren()
		{
			// Release order: particle containers first, then the level-up rows, then the unlocked
			// rows, and only after that the base release.
			foreach(LifeViewMonoBehaviour.DialogueParticleContainerBase dialogueParticleContainer in 
				UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueParticleContainerBase>(
					this, true))
			{
				dialogueParticleContainer.ReleaseChildren();
			}
			if(null != ItemsGrid)
			{
				// Each level-up row is expected to hold a DialogueRewardCurrencyContainerBase. Its
				// children are released before DestroyChildren removes the rows.
				for(int i = 0; i < ItemsGrid.transform.childCount; i++)
				{
					UnityComponentHelper.FindComponentRecursively<DialogueRewardCurrencyContainerBase>(
						ItemsGrid.transform.GetChild(i), true).ReleaseChildren();
				}
				
				ItemsGrid.DestroyChildren();
			}
			if(null != UnlockedItemsGrid)
			{
				for(int i = 0; i < UnlockedItemsGrid.transform.childCount; i++)
				{
					// Unlocked rows carry two containers, an item container and an info icon, and
					// both are released.
					UnityComponentHelper.FindComponentRecursively<DialogueRewardItemContainerBase>(
						UnlockedItemsGrid.transform.GetChild(i), true).ReleaseChildren();
					UnityComponentHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(
						UnlockedItemsGrid.transform.GetChild(i), true).ReleaseChildren();
				}
				
				UnlockedItemsGrid.DestroyChildren();
				// The SpringPanel found above the unlocked grid is destroyed before the scroll
				// helper is reset.
				UnityEngine.Object.Destroy(
					UnityGameObjectHelper.FindParentComponent<SpringPanel>(
						UnlockedItemsGrid.gameObject, true));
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
			// LevelUpData is overwritten only when arg has this entry; otherwise the value from an
			// earlier call stays. The as-cast gives null for a value that is not a
			// Nodes.GroupRecord, and PopulateLevelUpItems then creates no rows.
			if(arg.Contains(Text2.Messages2.im()))
			{
				LevelUpData = arg[Text2.Messages2.im()] as Nodes.GroupRecord;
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
		/// Renders the level.
		/// </summary>
		private void PopulateLevelUpItems()
		{
			// HidePrefabs runs before the null check, so it applies whether or not any rewards
			// follow.
			UnityUIHelper.HidePrefabs(new GameObject[] { ItemPrefab });
			if(null != LevelUpData)
			{
				// The linked nodes of LevelUpData go through FilterByScope with the tracker's
				// context, then to Enumerables.H together with IsNotRestricted.
				IEnumerable<MappedEntry> rewards = ScopeExtensions.FilterByScope(
					LevelUpData.GetLinkedNodes(), ((Configuration.TrackerBase)GetFacade()).Context());
				foreach(MappedEntry reward in Enumerables.H<MappedEntry>(rewards, IsNotRestricted))
				{
					// Each row is created under ItemsGrid and activated only after its container
					// has shown the reward and been made pixel perfect. Reposition lays out all
					// rows once, after the loop.
					GameObject item = UnityUIHelper.CreateChild(
						ItemsGrid.gameObject, ItemPrefab, false);
						
					DialogueRewardCurrencyContainerBase dialogueRewardCurrencyContainer =
						UnityGameObjectHelper.FindComponentRecursively<DialogueRewardCurrencyContainerBase>(item, true);
					dialogueRewardCurrencyContainer.ShowReward(reward);
					GetChildDialogues().Add(dialogueRewardCurrencyContainer);
					UnityUIHelper.MakePixelPerfect(dialogueRewardCurrencyContainer.transform);
					
					item.SetActive(true);
				}
				ItemsGrid.Reposition();
			}
		}
		
		/// <summary>
		/// Renders the unlocked.
		/// </summary>
		private void PopulateUnlockedItems()
		{
			// The items of Section1 in the context store are passed to Enumerables.H with
			// HasUnlockableCondition, then to Enumerables.b with GetItemKey and Enumerables.A with
			// GetItemType, and Enumerables.i produces the list walked below.
			IEnumerable<RequirementNode> candidates = Enumerables.H<RequirementNode>(
				((Configuration.TrackerBase)GetFacade()).Context().Store.Section1().GetItem(), HasUnlockableCondition);
			LazySequence<RequirementNode> orderedCandidates = Enumerables.b<RequirementNode, NodeId>(candidates, GetItemKey);
			List<RequirementNode> unlockedDefinitions = Enumerables.i<RequirementNode>(
				Enumerables.A<RequirementNode, ShortcutKey>(orderedCandidates, GetItemType));
			UnityUIHelper.HidePrefabs(new GameObject[] { UnlockedItemPrefab });
			// With an empty list, no row is created and UnlockedItemsGrid is not repositioned.
			if(0 < unlockedDefinitions.Count)
			{
				// Both lists grow in the same step, so index i in the second loop pairs each icon
				// name with the definition it came from.
				List<string> icons = new List<string>(unlockedDefinitions.Count);
				List<RequirementNode> unlockedIconDefinitions = new List<RequirementNode>(unlockedDefinitions.Count);
				foreach(RequirementNode definition in unlockedDefinitions)
				{
					// A Component2 goes on only if its Category is Component, its Label is null or
					// empty, and its owner is not a ValueRange.
					Component2 component = definition as Component2;
					if(null != component)
					{
						if(component.Category != ShortcutKey.Component || 
						   !string.IsNullOrEmpty(component.Label) || 
						   component.GetOwner() is ValueRange)
						{
							continue;
						}
						// isPending is true when DisplayName contains the acS() text, ignoring
						// case.
						bool isPending = -1 < component.DisplayName.IndexOf(
							Text2.Messages2.acS(), StringComparison.OrdinalIgnoreCase);
						// A component that already meets its requirements is skipped when a
						// pending-unlock component of the same owner exists and the buffer lookup
						// for its owner returns a value.
						if(!isPending && component.MeetsRequirements(((Configuration.TrackerBase)GetFacade()).Context(), new ShortcutKey[0]))
						{
							// The pending search reads Section12 of the tracker's Store(), not
							// Section1 of the context store that supplied the candidates.
							Component2 pendingComponent = Enumerables.C<Component2>(
								((Configuration.TrackerBase)GetFacade()).Store().Section12().GetItem(), candidate => IsPendingUnlock(candidate, component));
							if(null != pendingComponent && 
							   null != ((Configuration.TrackerBase)GetFacade()).Context().Buffers().GetByKey(component.GetOwner()))
							{
								continue;
							}
						}
					}
					else if(definition.Category == ShortcutKey.Currency || 
					        definition.Category == ShortcutKey.Expansion || 
					        definition is Structure || 
					        definition is LinkedNode)
					{
						// Definitions that are not Component2 get no row if their category is
						// Currency or Expansion, or if they are a Structure or a LinkedNode.
						continue;
					}

					// A null or empty DisplayName drops the definition before either list is
					// touched.
					if(!string.IsNullOrEmpty(definition.DisplayName))
					{
						if(definition is Block)
						{
							// A Block is named acs() + DisplayName + acT(); the other definitions
							// are named acQ() + DisplayName.
							icons.Add(Text2.Messages2.acs() + definition.DisplayName + Text2.Messages2.acT());
						}
						else
						{
							Component2 unlockedComponent = definition as Component2;
							// A Component2 owned by a Block is skipped before either list grows,
							// which keeps both lists the same length.
							if(null != unlockedComponent && unlockedComponent.GetOwner() is Block)
							{
								continue;
							}
							icons.Add(Text2.Messages2.acQ() + definition.DisplayName);
						}
						unlockedIconDefinitions.Add(definition);
					}
				}
				
				int i = 0;
				foreach(string icon in icons)
				{
					GameObject item = UnityUIHelper.CreateChild(
						UnlockedItemsGrid.gameObject, UnlockedItemPrefab, false);
					// The local is declared inside the loop, so each lambda below captures this
					// row's definition rather than a later one.
					RequirementNode unlockedDefinition = unlockedIconDefinitions[i];
					LifeViewMonoBehaviour.DialogueInfoIconContainerBase dialogueInfoIconContainer =
						UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(item, true);
					dialogueInfoIconContainer.SetIconName(icon);
					GetChildDialogues().Add(dialogueInfoIconContainer);
					// The definition and then the facade are handed to the
					// DialogueRewardItemContainerBase components under the row. Unlike the info
					// icon, they are not added to the child list.
					UnityBehaviourHelper<DialogueRewardItemContainerBase>.Call(
						item.transform, p => p.CollectViewData(unlockedDefinition));
					UnityBehaviourHelper<DialogueRewardItemContainerBase>.Call(
						item.transform, p => p.AssignFacade(GetFacade()));
					item.SetActive(true);
					UnityUIHelper.MakePixelPerfect(item.transform);
					
					i++;
				}
				UnlockedItemsGrid.Reposition();
			}
		}

		/// <summary>
		/// Determines whether the specified reward is not restricted.
		/// </summary>
		/// <returns><c>true</c> if the reward is not restricted.</returns>
		/// <param name="reward">Reward.</param>
		private static bool IsNotRestricted(MappedEntry reward)
		{
			return !App.Core.TypeUtil.Is<RestrictedNode>(reward);
		}

		/// <summary>
		/// Determines whether the specified definition has a condition unlocked by this level.
		/// </summary>
		/// <returns>The boolean.</returns>
		/// <param name="definition">Definition.</param>
		private bool HasUnlockableCondition(RequirementNode definition)
		{
			// True when the definition is not a RestrictedNode and Enumerables.a, given its linked
			// Query nodes, accepts them with MatchesRequirement.
			return !App.Core.TypeUtil.Is<RestrictedNode>(definition) && 
				Enumerables.a<Query>(definition.GetLinkedNodes(), MatchesRequirement);
		}

		/// <summary>
		/// Gets the key of the specified definition.
		/// </summary>
		/// <returns>The key.</returns>
		/// <param name="definition">Definition.</param>
		private static NodeId GetItemKey(RequirementNode definition)
		{
			// The location of the definition's table serves as the key given to Enumerables.b.
			return definition.GetTable().GetLocation();
		}

		/// <summary>
		/// Gets the type of the definition.
		/// </summary>
		/// <returns>The definition type.</returns>
		/// <param name="definition">Definition.</param>
		private static ShortcutKey GetItemType(RequirementNode definition)
		{
			return definition.Category;
		}

		/// <summary>
		/// Determines whether the specified component is a pending unlock of the unlocked
		/// component's owner.
		/// </summary>
		/// <returns>The boolean.</returns>
		/// <param name="component">Component.</param>
		/// <param name="unlocked">The unlocked component.</param>
		private static bool IsPendingUnlock(Component2 component, Component2 unlocked)
		{
			// Both must hold: the same owner as the unlocked component, and the same
			// case-insensitive acS() test that sets isPending.
			return component.GetOwner() == unlocked.GetOwner() &&
				-1 < component.DisplayName.IndexOf(
				Text2.Messages2.acS(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Determines whether the specified requirement matches the current level.
		/// </summary>
		/// <returns>The boolean.</returns>
		/// <param name="requirement">Requirement.</param>
		private bool MatchesRequirement(Query requirement)
		{
			// Only Level queries can match. Minimum must equal what SetHandle on the context's
			// Pages returns for the query's targets, after they pass through Enumerables.B and
			// Enumerables.c.
			return requirement.Category == ShortcutKey.Level &&
				requirement.Minimum == ((Configuration.TrackerBase)GetFacade()).Context().Pages().SetHandle(
					Enumerables.c<ValueRange>(Enumerables.B<ValueRange>(requirement.Targets())));
		}
	}
}
