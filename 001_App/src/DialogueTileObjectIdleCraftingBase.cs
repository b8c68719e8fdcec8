/*
 * Drives the dialogue of an idle crafting building. Produce offers, upgrade offers, all offers and
 * a mixed object list arrive through the interface setters, and the mixed list supplies the
 * current SceneNode definition. AssignFacade points trade buttons at offers, shows the produce and
 * upgrade containers only when their offers exist, and passes the content item on to the
 * building-level containers, registering every container as a child dialogue. InitializeChildren
 * repeats the binding and showing without the facade step. ReleaseChildren releases every
 * container and drops the received data, so the setters must run again before the next
 * AssignFacade.
 */
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueTileObjectIdleCraftingBase : ApplicationViewMonoBehaviour.DialogueTileObjectBase, global::Game2.IOfferBinder, global::Hud.IProduceOffers, global::Hud.IUpgradeOffers, global::Hud.IOfferReceiver
	{
		/// <summary>
		/// Set in the inspector; shown only when the definition has matching upgrade offers.
		/// </summary>
		public LifeViewMonoBehaviour.DialogueBase[] ProduceOfferItemsContainers;
		/// <summary>
		/// Set in the inspector; shown only when produce offers exist.
		/// </summary>
		public LifeViewMonoBehaviour.DialogueBase[] UpgradeOfferItemsContainers;
		/// <summary>
		/// These containers receive the mixed object list from Show and the content item from
		/// NotifyBuildingLevels.
		/// </summary>
		public ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase[] BuildingLevelsContainers;
		/// <summary>
		/// Supplied through the interface setters and cleared in ReleaseChildren.
		/// BindProduceButtons enumerates produceOffers, so it must be set before AssignFacade or
		/// InitializeChildren.
		/// </summary>
		private IEnumerable<global::Nodes.Unit> produceOffers;
		private IEnumerable<global::Nodes.Unit> upgradeOffers;
		private IEnumerable<global::Nodes.Unit> allOffers;
		private global::Nodes.SceneNode definition2;
		/// <summary>
		/// Static delegate caches; each is created on first use and shared by every instance.
		/// </summary>
		private static global::System.Func<object, bool> definitionFilter;
		private static global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool> tradeClickFilter;
		private static global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool> upgradeClickFilter;

		protected DialogueTileObjectIdleCraftingBase()
		{
		}

		public override void AssignFacade(global::App.Actions.ContactPresenter state)
		{
			// Buttons are bound before base.AssignFacade. The containers are filled after
			// RaiseLoadStarted, and ProcessChildren runs last, once every container has been added
			// as a child dialogue.
			this.BindClickableOffers();
			this.BindProduceButtons();
			base.AssignFacade(state);
			base.RaiseLoadStarted();
			this.ShowProduceContainers();
			this.ShowUpgradeContainers();
			this.NotifyBuildingLevels();
			base.ProcessChildren();
		}

		public override void ReleaseChildren()
		{
			// Each container is released explicitly before the base release.
			foreach (LifeViewMonoBehaviour.DialogueBase dialogueBase in this.ProduceOfferItemsContainers)
				dialogueBase.ReleaseChildren();
			foreach (LifeViewMonoBehaviour.DialogueBase dialogueBase in this.UpgradeOfferItemsContainers)
				dialogueBase.ReleaseChildren();
			foreach (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase buildingLevelsContainerBase in this.BuildingLevelsContainers)
				buildingLevelsContainerBase.ReleaseChildren();
			// The received data is dropped so the next AssignFacade sees only data supplied after
			// this release.
			this.produceOffers = (IEnumerable<global::Nodes.Unit>)null;
			this.upgradeOffers = (IEnumerable<global::Nodes.Unit>)null;
			this.allOffers = (IEnumerable<global::Nodes.Unit>)null;
			this.definition2 = (global::Nodes.SceneNode)null;
			base.ReleaseChildren();
		}

		public void SetProduceOffers(IEnumerable<global::Nodes.Unit> o)
		{
			this.produceOffers = o;
		}

		public void SetUpgradeOffers(IEnumerable<global::Nodes.Unit> o)
		{
			this.upgradeOffers = o;
		}

		public void Show(IEnumerable<global::Nodes.Unit> o)
		{
			this.allOffers = o;
		}

		public void Show(IEnumerable<object> o)
		{
			// The SceneNode is picked from the mixed list with IsDefinition. The as cast leaves
			// definition2 null when the picked object is not a SceneNode.
			if (ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.definitionFilter == null)
				ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.definitionFilter = new global::System.Func<object, bool>(ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.IsDefinition);
			this.definition2 = global::Algorithms.Enumerables.b<object>(o, ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.definitionFilter) as global::Nodes.SceneNode;
			// The label value is a placeholder built from definition2 with GetTimeText as its
			// formatter.
			this.labelValues.SetValue(global::Text2.Messages2.VK(), (object)global::Core.PlaceholderExtensions.ToPlaceholder((object)this.definition2, new global::System.Func<object, object>(this.GetTimeText)));
			// Details for the definition are filled under the empty key, the same key
			// BindClickableOffers uses.
			this.FillDetails((global::Handlers.Block)this.definition2, string.Empty);
			foreach (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase buildingLevelsContainerBase in this.BuildingLevelsContainers)
			{
				// The whole mixed list, not only the definition, is forwarded to each
				// building-levels container through its IOfferReceiver.
				global::Hud.IOfferReceiver he = buildingLevelsContainerBase.GetRequiredComponent<global::Hud.IOfferReceiver>(false);
				he.A(o);
			}
			base.GetChildDialogues();
		}

		/// <summary>
		/// The explicit members route to the public setters. IOfferReceiver.A takes objects and
		/// reaches the Show(IEnumerable&lt;object&gt;) overload, while IOfferBinder.A takes units.
		/// </summary>
		void global::Game2.IOfferBinder.A(IEnumerable<global::Nodes.Unit> o) { this.Show(o); }
		void global::Game2.IOfferBinder.SetOffers(IEnumerable<global::Nodes.Unit> o) { this.Show(o); }
		void global::Hud.IProduceOffers.a(IEnumerable<global::Nodes.Unit> o) { this.SetProduceOffers(o); }
		void global::Hud.IUpgradeOffers.B(IEnumerable<global::Nodes.Unit> o) { this.SetUpgradeOffers(o); }
		void global::Hud.IOfferReceiver.A(IEnumerable<object> o) { this.Show(o); }

		public override void InitializeChildren()
		{
			// Repeats the bindings with the data already held but does not call
			// NotifyBuildingLevels.
			this.BindClickableOffers();
			this.BindProduceButtons();
			this.ShowProduceContainers();
			this.ShowUpgradeContainers();
			foreach (LifeViewMonoBehaviour.DialogueBase dialogueBase in this.ProduceOfferItemsContainers)
				dialogueBase.InitializeChildren();
			foreach (LifeViewMonoBehaviour.DialogueBase dialogueBase in this.UpgradeOfferItemsContainers)
				dialogueBase.InitializeChildren();
			foreach (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase buildingLevelsContainerBase in this.BuildingLevelsContainers)
				buildingLevelsContainerBase.InitializeChildren();
			// Child containers are initialised before the base class.
			base.InitializeChildren();
		}

		private void BindClickableOffers()
		{
			// Collects the custom-event buttons found recursively under this object.
			LifeViewMonoBehaviour.ButtonCustomEventBase[] eventBaseArray = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true);
			if (ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.tradeClickFilter == null)
				ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.tradeClickFilter = new global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool>(ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.HasTradeClickEvent);
			global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool> func = ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.tradeClickFilter;
			// Only buttons whose OnClickEvent is TradeClick are bound here.
			foreach (LifeViewMonoBehaviour.ButtonCustomEventBase customEventBase in global::Algorithms.Enumerables.H<LifeViewMonoBehaviour.ButtonCustomEventBase>((global::System.Collections.Generic.IEnumerable<LifeViewMonoBehaviour.ButtonCustomEventBase>)eventBaseArray, func))
			{
				// The definitions are looked up again for every button. Each button gets the
				// upgrade offer whose bonus equals the definition entry chosen through
				// Enumerables.c.
				global::System.Collections.Generic.IEnumerable<global::Models.Component2> offerDefinitions = this.GetOfferDefinitions(this.definition2);
				global::System.Func<global::Nodes.Unit, bool> func1 = (global::System.Func<global::Nodes.Unit, bool>)(o => (global::Core.ModelEntity)o.GetBonus() == (global::Core.ModelEntity)global::Algorithms.Enumerables.c<global::Models.Component2>(offerDefinitions));
				customEventBase.ObjectParameter = (object)global::Algorithms.Enumerables.b<global::Nodes.Unit>((global::System.Collections.Generic.IEnumerable<global::Nodes.Unit>)this.upgradeOffers, func1);
			}
			// Details are filled even when no button qualified.
			this.FillDetails((global::Handlers.Block)this.definition2, string.Empty);
		}

		private void BindProduceButtons()
		{
			LifeViewMonoBehaviour.ButtonCustomEventBase[] eventBaseArray = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true);
			// Buttons are filtered with HasUpgradeClickEvent and handed out one at a time as
			// qualifying offers appear.
			if (ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.upgradeClickFilter == null)
				ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.upgradeClickFilter = new global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool>(ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.HasUpgradeClickEvent);
			global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool> func = ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.upgradeClickFilter;
			IEnumerator<LifeViewMonoBehaviour.ButtonCustomEventBase> enumerator = global::Algorithms.Enumerables.H<LifeViewMonoBehaviour.ButtonCustomEventBase>((global::System.Collections.Generic.IEnumerable<LifeViewMonoBehaviour.ButtonCustomEventBase>)eventBaseArray, func).GetEnumerator();
			// num counts every produce offer, skipped ones included, so a key stays tied to its
			// offer's position. For example, offers A (parent my), B (another parent) and C
			// (parent mw) give A the first button and number 1, skip B, and give C the second
			// button and number 3.
			int num = 0;
			foreach (global::Nodes.Unit nj in this.produceOffers)
			{
				// The key joins a text prefix, the running number and a text suffix.
				string key = string.Concat((object)global::Text2.Messages2.aEt(), (object)(++num), (object)global::Text2.Messages2.cU());
				if (nj.GetParent() == global::Archive.EffectTable.my || nj.GetParent() == global::Archive.EffectTable.mw)
				{
					// When there are fewer buttons than qualifying offers, the extra offers still
					// fill details but bind no button.
					if (enumerator.MoveNext())
					{
						enumerator.Current.ObjectParameter = (object)nj;
					}
					// The bonus owner is cast with as, so details are filled with null when the
					// owner is not a Block.
					this.FillDetails((object)nj.GetBonus().GetOwner() as global::Handlers.Block, key);
				}
			}
		}

		private void ShowProduceContainers()
		{
			// Matching offers are the upgrade offers whose bonus is among the definition's
			// item-map entries.
			IEnumerable<global::Nodes.Unit> o = this.GetMatchingOffers(this.definition2);
			// p gates every container alike, so either all are shown or all are hidden.
			bool p = 0 < global::Algorithms.Enumerables.B<global::Nodes.Unit>(o);
			// Each container is registered as a child dialogue whether it ends up shown or hidden.
			foreach (LifeViewMonoBehaviour.DialogueBase dialogueBase in this.ProduceOfferItemsContainers)
			{
				if (p)
				{
					// Either component may be missing, and the container then skips that input.
					// Shown containers get the matching offers as slots and allOffers as offers.
					global::Game2.IAvailableSlotReceiver ge = dialogueBase.GetRequiredComponent<global::Game2.IAvailableSlotReceiver>(true);
					if (ge != null)
						ge.a(o);
					global::Game2.IOfferBinder ge1 = dialogueBase.GetRequiredComponent<global::Game2.IOfferBinder>(true);
					if (ge1 != null)
						ge1.A(this.allOffers);
					dialogueBase.gameObject.SetActive(true);
				}
				else
					dialogueBase.gameObject.SetActive(false);
				((LifeViewMonoBehaviour.DialogueBase)this).GetChildDialogues().Add(dialogueBase);
			}
		}

		private void ShowUpgradeContainers()
		{
			// Visibility and the slot input here come from produceOffers, while the offer binder
			// still receives allOffers.
			IEnumerable<global::Nodes.Unit> o = this.produceOffers;
			bool p = 0 < global::Algorithms.Enumerables.B<global::Nodes.Unit>(o);
			foreach (LifeViewMonoBehaviour.DialogueBase dialogueBase in this.UpgradeOfferItemsContainers)
			{
				if (p)
				{
					global::Game2.IAvailableSlotReceiver ge = dialogueBase.GetRequiredComponent<global::Game2.IAvailableSlotReceiver>(true);
					if (ge != null)
						ge.a(o);
					global::Game2.IOfferBinder ge1 = dialogueBase.GetRequiredComponent<global::Game2.IOfferBinder>(true);
					if (ge1 != null)
						ge1.A(this.allOffers);
					dialogueBase.gameObject.SetActive(true);
				}
				else
					dialogueBase.gameObject.SetActive(false);
				((LifeViewMonoBehaviour.DialogueBase)this).GetChildDialogues().Add(dialogueBase);
			}
		}

		private void NotifyBuildingLevels()
		{
			foreach (ApplicationViewMonoBehaviour.DialogueHarvestBuildingLevelsContainerBase buildingLevelsContainerBase in this.BuildingLevelsContainers)
			{
				// The content item is passed as a one-element array when the container has an
				// IEntityHandler, and the container is added as a child either way.
				Component component = buildingLevelsContainerBase.GetComponent(typeof(global::App.Scenes.IEntityHandler));
				if (null != (UnityEngine.Object)component)
					(component as global::App.Scenes.IEntityHandler).Show(new global::Nodes.MapItem[1]
					{
						base.GetContentItems()
					});
				((LifeViewMonoBehaviour.DialogueBase)this).GetChildDialogues().Add((LifeViewMonoBehaviour.DialogueBase)buildingLevelsContainerBase);
			}
		}

		private IEnumerable<global::Models.Component2> GetOfferDefinitions(global::Nodes.SceneNode o)
		{
			// The matcher holds the definition for the predicate delegate passed to Enumerables.b.
			ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.BuildingDefinitionKeyMatcher matcher = new ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.BuildingDefinitionKeyMatcher();
			matcher.definition = o;
			// The content item is cast to TimedNode with as, so a content item of another type
			// makes this call throw.
			IDictionary<global::AnimationData.TimedNode, IList<global::Models.Component2>> dictionary = ((object)base.GetContentItems() as global::AnimationData.TimedNode).BuildItemMap(global::Core.ShortcutKey.JO);
			// Selects the item-map entry whose key kind equals o and returns its list of
			// definitions.
			global::System.Collections.Generic.KeyValuePair<global::AnimationData.TimedNode, IList<global::Models.Component2>> keyValuePair = global::Algorithms.Enumerables.b<global::System.Collections.Generic.KeyValuePair<global::AnimationData.TimedNode, IList<global::Models.Component2>>>((global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<global::AnimationData.TimedNode, IList<global::Models.Component2>>>)dictionary, new global::System.Func<KeyValuePair<global::AnimationData.TimedNode, IList<global::Models.Component2>>, bool>(matcher.Matches));
			return keyValuePair.Value;
		}

		private IEnumerable<global::Nodes.Unit> GetMatchingOffers(global::Nodes.SceneNode o)
		{
			ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.OfferDefinitionsMatcher matcher = new ApplicationViewMonoBehaviour.DialogueTileObjectIdleCraftingBase.OfferDefinitionsMatcher();
			matcher.definitions = this.GetOfferDefinitions(o);
			// Filters upgradeOffers with the bonus test of OfferDefinitionsMatcher.
			return global::Algorithms.Enumerables.H<global::Nodes.Unit>(this.upgradeOffers, new global::System.Func<global::Nodes.Unit, bool>(matcher.Matches));
		}

		private static bool IsDefinition(object o)
		{
			return global::App.Core.TypeUtil.Is<global::Nodes.SceneNode>(o);
		}

		private object GetTimeText(object o)
		{
			// The argument is ignored. The text always comes from definition2's Opacity2 converted
			// with an int cast, so definition2 must be set when this runs.
			return UnityUIHelper.GetTimeString((int)this.definition2.Opacity2);
		}

		private static bool HasTradeClickEvent(LifeViewMonoBehaviour.ButtonCustomEventBase o)
		{
			return o.OnClickEvent == global::Game2.ButtonAction.TradeClick;
		}

		private static bool HasUpgradeClickEvent(LifeViewMonoBehaviour.ButtonCustomEventBase o)
		{
			return o.OnClickEvent == global::Game2.ButtonAction.TradeClick;
		}

		internal sealed class BuildingDefinitionKeyMatcher
		{
			public global::Nodes.SceneNode definition;

			public bool Matches(KeyValuePair<global::AnimationData.TimedNode, IList<global::Models.Component2>> o)
			{
				// Compares the key's kind with the stored definition through the == operator of
				// ModelEntity.
				return (global::Core.ModelEntity)o.Key.GetKind() == (global::Core.ModelEntity)this.definition;
			}
		}

		internal sealed class OfferDefinitionsMatcher
		{
			public IEnumerable<global::Models.Component2> definitions;

			public bool Matches(global::Nodes.Unit o)
			{
				// Tests the unit's bonus against the stored definitions through Enumerables.A.
				return global::Algorithms.Enumerables.A<global::Models.Component2>(this.definitions, o.GetBonus());
			}
		}
	}
}
