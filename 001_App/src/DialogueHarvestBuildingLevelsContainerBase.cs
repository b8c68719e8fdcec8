/*
 * Builds the row of level tabs for a harvest building dialogue. CollectDefinitions takes the level
 * definitions behind the building's item map, ordered by ascending Level. It then keeps appending
 * SceneNode owners of offers found through GetItemsForFamily until no such offer turns up.
 * RebuildTabs walks that list, reusing tabs from the previous build in their old order and cloning
 * ItemPrefab once those run out, marks each tab selected, unselected or locked, and hides surplus
 * tabs. levelTabs maps each definition to its tab and is rebuilt on every call, and building must
 * be set before RebuildTabs runs.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract partial class DialogueHarvestBuildingLevelsContainerBase : LifeViewMonoBehaviour.DialogueBase, global::App.Scenes.IEntityHandler, global::Hud.IOfferReceiver
	{
		/// <summary>
		/// Keyed by level definition and holds only the tabs of the latest RebuildTabs. Entries are
		/// added with Dictionary.Add, so a definition that appears twice in the collected list
		/// makes the rebuild throw ArgumentException.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<global::Nodes.SceneNode, ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase> levelTabs = new global::System.Collections.Generic.Dictionary<global::Nodes.SceneNode, ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase>();

		protected DialogueHarvestBuildingLevelsContainerBase()
		{
		}

		private void RebuildTabs()
		{
			// Both the definition list and the tab states read building, so the guard runs before
			// anything is cleared or changed.
			if (null == this.building)
			{
				throw new global::System.ArgumentNullException(this.GetType().Name + (object)global::Text2.Messages2.acV());
			}
			// The old tabs are captured before levelTabs is cleared, so they can be reused in
			// their previous order instead of being instantiated again.
			ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase[] o = global::Algorithms.Enumerables.I<ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase>((global::System.Collections.Generic.ICollection<ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase>)this.levelTabs.Values);
			this.definitions2 = (global::System.Collections.Generic.IEnumerable<global::Nodes.SceneNode>)this.CollectDefinitions();
			this.levelTabs.Clear();
			// p counts tabs consumed so far, reused and new alike; after the loop it marks where
			// the unused old tabs start.
			int p = 0;
			global::System.Action<ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase> q;
			ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase r;
			using (global::System.Collections.Generic.IEnumerator<global::Nodes.SceneNode> enumerator = this.definitions2.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// The delegate fills a tab with the current definition and its state. It runs
					// within the same iteration, so enumerator.Current still refers to the
					// definition being placed.
					global::System.Action<ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase> action = (global::System.Action<ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase>)(o2 =>
					{
						// The tab must carry an IEnumerableHandler component, or fVar is null and
						// the next call throws; the handler receives the definition as a
						// one-element array.
						global::App.Scenes.IEnumerableHandler fVar = o2.GetComponent(typeof(global::App.Scenes.IEnumerableHandler)) as global::App.Scenes.IEnumerableHandler;
						fVar.SetHarvestLevel(new global::Nodes.SceneNode[1] { enumerator.Current });
						// State precedence: the currently selected level comes first, then any
						// level the building already has an item-map entry for, and every other
						// level is locked.
						if (this.IsSelectedDefinition(enumerator.Current))
						{
							o2.SetState(ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase.State.SELECTED);
						}
						else if (this.HasBuildingFor(enumerator.Current))
						{
							o2.SetState(ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase.State.UNSELECTED);
						}
						else
						{
							o2.SetState(ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase.State.LOCKED);
						}
					});
					q = action;
					r = (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase)null;
					// Example: with 3 old tabs and 5 definitions, the first three iterations reuse
					// o[0], o[1] and o[2] and leave p at 3. The last two create new tabs named
					// from the format with 3 and 4.
					if (p < o.Length)
					{
						r = o[p];
						p++;
						q(r);
						// Reused tabs are already child dialogues, so they are only reinitialised,
						// while new tabs are registered below instead.
						r.InitializeChildren();
					}
					else
					{
						// New tabs are cloned from ItemPrefab under ItemsGrid and added to the
						// base dialogue's child list so they follow its lifecycle.
						r = Life.Unity.Utility.UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelTabContainerBase>(global::Life.Unity.Utility.UnityUIHelper.CreateChild(this.ItemsGrid.gameObject, this.ItemPrefab.gameObject, false), true);
						global::UnityEngine.Object o3 = (global::UnityEngine.Object)r;
						string format = (string)global::Text2.Messages2.Gz();
						o3.name = string.Format(format, (object)p++);
						q(r);
						base.GetChildDialogues().Add((LifeViewMonoBehaviour.DialogueBase)r);
					}
					((Component)r).gameObject.SetActive(true);
					this.levelTabs.Add(enumerator.Current, r);
				}
			}
			// Runs only when there are fewer definitions than old tabs. With 4 old tabs and 2
			// definitions, o[2] and o[3] are hidden but kept for later reuse.
			for (; p < o.Length; p++)
			{
				((Component)o[p]).gameObject.SetActive(false);
			}
			// Runs after all activation changes, so the grid lays out the final set of active
			// tabs.
			this.ItemsGrid.Reposition();
		}

		private void HidePrefabs()
		{
			// Hides the ItemPrefab template object that RebuildTabs clones for new tabs.
			Life.Unity.Utility.UnityUIHelper.HidePrefabs(new GameObject[1]
			{
				((Component) this.ItemPrefab).gameObject
			});
		}

		private global::System.Collections.Generic.IEnumerable<global::Nodes.SceneNode> CollectDefinitions()
		{
			// The item map is keyed by TimedNode, and each key's kind is a level the building
			// already has.
			global::System.Collections.Generic.IDictionary<global::AnimationData.TimedNode, global::System.Collections.Generic.IList<global::Models.Component2>> dictionary = this.building.BuildItemMap(global::Core.ShortcutKey.JO);
			global::AnimationData.TimedNode[] xArray = global::Algorithms.Enumerables.I<global::AnimationData.TimedNode>((global::System.Collections.Generic.ICollection<global::AnimationData.TimedNode>)dictionary.Keys);
			// array and xArray are the same array object, so the sort below also orders the
			// foreach over xArray.
			global::AnimationData.TimedNode[] array = xArray;
			// The comparison delegate is created on first use and cached in a static field for
			// every later call.
			if (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.buildingComparer == null)
			{
				ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.buildingComparer = new global::System.Comparison<global::AnimationData.TimedNode>(ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.CompareBuildings);
			}
			global::System.Comparison<global::AnimationData.TimedNode> comparison = ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.buildingComparer;
			// Sorts ascending by the Level of each key's kind, so levels 3, 1, 2 become 1, 2, 3.
			global::System.Array.Sort<global::AnimationData.TimedNode>(array, comparison);
			global::System.Collections.Generic.List<global::Nodes.SceneNode> list = new global::System.Collections.Generic.List<global::Nodes.SceneNode>();
			foreach (global::AnimationData.TimedNode nDVar in xArray)
			{
				list.Add(nDVar.GetKind());
			}
			// Each pass asks a RequirementNode, derived from the list built so far, for its JN
			// family items and picks one whose owner is a SceneNode. That owner is appended, and
			// the loop ends as soon as no such item is returned.
			while (true)
			{
				// The explicit cast throws InvalidCastException when the SceneNode picked from the
				// list is not a RequirementNode.
				global::System.Collections.Generic.IList<global::Models.Component2> source1 = ((global::Sessions.RequirementNode)global::Algorithms.Enumerables.d<global::Nodes.SceneNode>((global::System.Collections.Generic.IEnumerable<global::Nodes.SceneNode>)list)).GetItemsForFamily(global::Core.ShortcutKey.JN);
				if (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.definitionFilter == null)
				{
					ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.definitionFilter = new global::System.Func<global::Models.Component2, bool>(ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.IsDefinitionOffer);
				}
				global::System.Func<global::Models.Component2, bool> func = ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase.definitionFilter;
				global::Models.Component2 mb1 = global::Algorithms.Enumerables.C<global::Models.Component2>((global::System.Collections.Generic.IEnumerable<global::Models.Component2>)source1, func);
				if (null != (global::Core.ModelEntity)mb1)
				{
					list.Add((object)mb1.GetOwner() as global::Nodes.SceneNode);
				}
				else
					break;
			}
			return (global::System.Collections.Generic.IEnumerable<global::Nodes.SceneNode>)list;
		}

		/// <summary>
		/// Rebuilds the item map on every call and hands Enumerables.a a predicate matching entries
		/// whose key kind is o.
		/// </summary>
		private bool HasBuildingFor(global::Nodes.SceneNode o)
		{
			global::System.Collections.Generic.IDictionary<global::AnimationData.TimedNode, global::System.Collections.Generic.IList<global::Models.Component2>> dictionary = this.building.BuildItemMap(global::Core.ShortcutKey.JO);
			return global::Algorithms.Enumerables.a<global::System.Collections.Generic.KeyValuePair<global::AnimationData.TimedNode, global::System.Collections.Generic.IList<global::Models.Component2>>>((global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<global::AnimationData.TimedNode, global::System.Collections.Generic.IList<global::Models.Component2>>>)dictionary, (global::System.Func<global::System.Collections.Generic.KeyValuePair<global::AnimationData.TimedNode, global::System.Collections.Generic.IList<global::Models.Component2>>, bool>)(o2 => (global::Core.ModelEntity)o2.Key.GetKind() == (global::Core.ModelEntity)o));
		}

		private bool IsSelectedDefinition(global::Nodes.SceneNode o)
		{
			// Compares against currentLevel through the == operator of ModelEntity.
			return (global::Core.ModelEntity)this.currentLevel == (global::Core.ModelEntity)o;
		}

		private static bool IsBuildingJob(global::Nodes.MapItem o)
		{
			return global::App.Core.TypeUtil.Is<global::AnimationData.TimedNode>(o);
		}

		private static bool IsDefinitionObject(object o)
		{
			return global::App.Core.TypeUtil.Is<global::Nodes.SceneNode>(o);
		}

		private static int CompareBuildings(global::AnimationData.TimedNode o, global::AnimationData.TimedNode p)
		{
			// Orders by the Level of each node's kind. Array.Sort is not stable, so nodes with
			// equal levels have no fixed relative order.
			return o.GetKind().Level.CompareTo(p.GetKind().Level);
		}

		private static bool IsDefinitionOffer(global::Models.Component2 o)
		{
			// Items whose owner is a SceneNode are the ones CollectDefinitions appends as further
			// level definitions.
			return (object)o.GetOwner() is global::Nodes.SceneNode;
		}
	}
}
