/*
 * Shows an inventory dialogue with one category button pair per item in Items and, for the
 * selected item, a list of clones built from three prefabs. SetItems must run before AssignFacade,
 * which builds itemSelector from Items, records each prefab's parent, hides the prefabs, selects
 * an item and fills the button labels. Selecting an item, from code or from a button click through
 * OnSelectInventory, notifies selection listeners, writes the localized description to the
 * property bag and rebuilds the clone list. Clones are cached per node and only hidden between
 * selections; ReleaseChildren destroys them and clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Unity;

public abstract partial class ApplicationViewMonoBehaviour : BaseMonoBehaviour
{
	public abstract class DialogueInventoryBase : LifeViewMonoBehaviour.DialogueBase, App.Scenes.IBatchHandler
	{
		/// <summary>
		/// Multicast delegate fed by AddSelectionListener and RemoveSelectionListener; it is null
		/// while no listener is attached.
		/// </summary>
		private EventHandler<InventoryEventArgs> selectionListeners;
		
		public GameObject[] CategoryActiveButtons;
		public GameObject[] CategoryInactiveButtons;
		public UIScrollView ItemsPanel;
		public GameObject ItemPrefab;
		public GameObject LimitedItemPrefab;
		public GameObject TileObjectPrefab;

		public class InventoryEventArgs : EventArgs
		{
			private Nodes.NodeGroup2 item;
			
			public InventoryEventArgs(Nodes.NodeGroup2 source)
			{
				this.SetItem(source);
			}
			
			public Nodes.NodeGroup2 GetItem()
			{
				return item;
			}
			
			private void SetItem(Nodes.NodeGroup2 source)
			{
				item = source;
			}
		}
		
		protected readonly string ItemKey = Text2.Messages2.acl();
		protected ICollection<Nodes.NodeGroup2> Items;
		protected Nodes.NodeGroup2 SelectedItem2;
		/// <summary>
		/// One clone per requirement node, kept across selections so a node shown again reuses its
		/// object.
		/// </summary>
		private readonly Dictionary<Sessions.RequirementNode, GameObject> itemObjects = new Dictionary<Sessions.RequirementNode, GameObject>();
		private App.Views.ObjectPairSwitcher<Nodes.NodeGroup2> itemSelector = null;
		/// <summary>
		/// Original parent of each prefab, used as the parent for its clones. ReleaseChildren
		/// destroys every child under these parents except the prefabs themselves.
		/// </summary>
		private Dictionary<GameObject, Transform> parentByPrefab = new Dictionary<GameObject, Transform>();
		private IEnumerable<Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper> scrollViews = null;

		public void AddSelectionListener(EventHandler<InventoryEventArgs> listener)
		{
			selectionListeners += listener;
		}
		
		public void RemoveSelectionListener(EventHandler<InventoryEventArgs> listener)
		{
			selectionListeners -= listener;
		}

		public override void AssignFacade(App.Actions.ContactPresenter definition)
		{
			if(null == scrollViews)
			{
				// Scroll views are collected on the first AssignFacade only and reused by every
				// later reset.
				scrollViews = Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(this.gameObject, true);
			}

			base.AssignFacade(definition);

			// Items is read here, so a later SetItems does not reach the selector until the next
			// AssignFacade.
			this.itemSelector = new App.Views.ObjectPairSwitcher<Nodes.NodeGroup2>(CategoryActiveButtons, CategoryInactiveButtons, this.Items);
			// The ContainsKey guards stop repeated AssignFacade calls from adding a prefab twice,
			// which Dictionary.Add would reject.
			if(! parentByPrefab.ContainsKey(ItemPrefab))
			{
				parentByPrefab.Add(ItemPrefab, ItemPrefab.transform.parent);
			}
			if(! parentByPrefab.ContainsKey(LimitedItemPrefab))
			{
				parentByPrefab.Add(LimitedItemPrefab, LimitedItemPrefab.transform.parent);
			}
			if(! parentByPrefab.ContainsKey(TileObjectPrefab))
			{
				parentByPrefab.Add(TileObjectPrefab, TileObjectPrefab.transform.parent);
			}
			Life.Unity.Utility.UnityUIHelper.HidePrefabs(new GameObject[] { ItemPrefab, LimitedItemPrefab, TileObjectPrefab });
			// A null result from D is ignored by SetSelectedItem, leaving nothing selected.
			SetSelectedItem(Algorithms.Enumerables.D<Nodes.NodeGroup2>(this.Items));
			UpdateLabels();
			
			ProcessChildren();
		}
		
		public override void ReleaseChildren()
		{
            foreach (var assetGameObject in this.itemObjects.Values)
            {
				// Nested containers release their own children before the clones holding them are
				// destroyed below.
				foreach(var itemContainer in assetGameObject.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueRootItemContainerBase>(true))
				{
					itemContainer.ReleaseChildren();
				}
				foreach(var iconContainer in assetGameObject.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true))
				{
					iconContainer.ReleaseChildren();
				}
            }
			foreach(var property in parentByPrefab.Values)
			{
				foreach(Transform child in property)
				{
					// The prefabs share these parents with their clones, so they are skipped and
					// survive for the next rebuild.
					if(! parentByPrefab.ContainsKey(child.gameObject))
					{
						UnityEngine.Object.Destroy(child.gameObject);
					}
				}
			}
			this.itemObjects.Clear();

			if(null != this.itemSelector)
			{
				this.itemSelector.Dispose();
				this.itemSelector = null;
			}
			// Clearing the selection lets the next AssignFacade select the same item again, which
			// SetSelectedItem would otherwise skip as unchanged.
			this.SelectedItem2 = null;
			
			Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(scrollViews);
			
			base.ReleaseChildren();
		}
		
		protected override void NotifyFinished()
		{
			base.NotifyFinished();
			
			// Both events are raised together, after the base notification.
			RaiseLoadStarted();
			RaiseLoadCompleted();
		}

		public void SetItems(System.Collections.Generic.ICollection<Nodes.NodeGroup2> newInventory)
		{
			// Keeps the caller's collection by reference, and RemoveItems below changes that same
			// collection.
			Items = newInventory;
		}
		
		public void RemoveItems(System.Collections.Generic.ICollection<Nodes.NodeGroup2> removeInventory)
		{
			foreach (var item in removeInventory)
			{
                Items.Remove(item);
			}
		}
        
        public void SelectItem(Nodes.NodeGroup2 item)
        {
            SetSelectedItem(item);
        }

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		public void OnSelectInventory()
		{
			// UIButton.current is the button whose click is being handled; a null key from FindKey
			// is ignored.
			Nodes.NodeGroup2 item = this.itemSelector.FindKey(UIButton.current.gameObject);
			if(null != item)
			{
				SetSelectedItem(item);
			}
		}
		
		private void UpdateLabels()
		{
			if(null == this.itemSelector)
			{
				return;
			}
			if(null == Items)
			{
				return;
			}
            foreach (var item in Items)
            {
				// Each item gets its own bag, shared by the labels of its active and inactive
				// button so both show the same localized description.
				Core.PropertyBag collectionInfo = new Core.PropertyBag(new Core.PropertyBag[0]);
				collectionInfo.Put(Text2.Messages2.Gx(), (object)((Configuration.TrackerBase)this.GetFacade()).Cache().Localize(item.GetNode().Description));
				Core.PropertyBag labelSource = collectionInfo;
				GameObject activeElement = this.itemSelector.GetPrimary(item);
				foreach(var label in activeElement.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(true))
				{
					label.AddSource(labelSource);
				}
				GameObject inactiveElement = this.itemSelector.GetSecondary(item);
				foreach(var label in inactiveElement.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(true))
				{
					label.AddSource(labelSource);
				}
            }
		}
		
		private void SetSelectedItem(Nodes.NodeGroup2 item)
		{
			// Null and the already selected item are ignored, so listeners fire only on a real
			// change; itemSelector is used without a check, so this needs AssignFacade to have
			// run.
			if(null != item && SelectedItem2 != item)
			{
				SelectedItem2 = item;
				this.itemSelector.SetSelection(new[] { item });
				if(null != selectionListeners)
				{
					selectionListeners(this, new InventoryEventArgs(item));
				}
				PublishSelection();
				RebuildItems();
			}
		}
		
		private void PublishSelection()
		{
			if(null == SelectedItem2) return;
			
			// Written under the ht key of this dialogue's own property bag, while UpdateLabels
			// puts the description under Gx on the buttons.
			this.GetPropertyBag().SetValue(Text2.Messages2.ht(), (object)((Configuration.TrackerBase)this.GetFacade()).Cache().Localize(SelectedItem2.GetNode().Description));
		}

		private void RebuildItems()
		{
			// All cached clones are hidden first, so nodes missing from the new selection stay
			// hidden but are not destroyed.
			foreach(var entry in itemObjects)
			{
				Life.Unity.Utility.UnityUIHelper.SetActive(entry.Value, false);
			}

            foreach (Handlers.QuantifiedNode inventory in SelectedItem2.GetKind())
            {
                // A new clone goes under the original parent of the prefab chosen by GetPrefab;
                // later selections containing the same node reuse it.
                if (!itemObjects.ContainsKey(inventory.GetNode()))
                {
                    var prefab = GetPrefab(inventory);
                    var prefabParent = GetParentTransform(prefab);
                    var clone = Life.Unity.Utility.UnityUIHelper.CreateChild(prefabParent.gameObject, prefab, false);
                    this.itemObjects.Add(inventory.GetNode(), clone);
                }
                var inventoryAssetGameObject = itemObjects[inventory.GetNode()];

                var itemComponent = inventoryAssetGameObject.FindComponentRecursively<LifeViewMonoBehaviour.DialogueRootItemContainerBase>(true);
                // The clone is rebound on every rebuild, so the quantity and facade are set again
                // even for a reused clone.
                itemComponent.SetItem(inventory, GetQuantity(inventory));
                itemComponent.AssignFacade(this.GetFacade());
                foreach (var button in inventoryAssetGameObject.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true))
                {
                    // Buttons in the clone carry the quantified node as their event parameter.
                    button.ObjectParameter = inventory;
                }

                foreach (var iconContainer in inventoryAssetGameObject.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true))
                {
                    iconContainer.CollectViewData(inventory.GetNode());
                    iconContainer.AssignFacade(this.GetFacade());
                }
                
                Life.Unity.Utility.UnityUIHelper.SetActive(inventoryAssetGameObject, true);
            }
			
			// Scroll positions are reset and the panel refreshed after the list has changed.
			Life.Unity.Utility.UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(scrollViews);
			
			if(null != ItemsPanel.panel)
			{
				ItemsPanel.panel.Refresh();
			}
		}
		
		private GameObject GetPrefab(Handlers.QuantifiedNode item)
		{
			// The bounded-range check comes first, so a ValueRange node with an upper bound uses
			// LimitedItemPrefab even if the entry is also a MapItem.
			if(App.Core.TypeUtil.Is<Handlers.ValueRange>(item.GetNode())
			    && ((object)item.GetNode() as Handlers.ValueRange).HasUpper())
			{
				return LimitedItemPrefab;
			}
			// This test is on the quantified entry itself, not on its node.
			if(App.Core.TypeUtil.Is<Nodes.MapItem>(item))
			{
				return TileObjectPrefab;
			}
			return ItemPrefab;
		}

		private Transform GetParentTransform(GameObject prefab)
		{
			// Returns null for a prefab that AssignFacade did not register.
			if(parentByPrefab.ContainsKey(prefab))
			{
				return parentByPrefab[prefab];
			}
			return null;
		}
		
		private long GetQuantity(Handlers.QuantifiedNode item)
		{
			// Range nodes take their amount from the facade context; every other node counts as 1,
			// so a plain item shows quantity 1.
			if(App.Core.TypeUtil.Is<Handlers.ValueRange>(item.GetNode()))
			{
				return ((Configuration.TrackerBase)this.GetFacade()).Context().Pages().SetHandle((object)item.GetNode() as Handlers.ValueRange);
			}
			return 1L;
		}
	}
}
