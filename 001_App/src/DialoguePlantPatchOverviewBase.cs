/*
 * Presents a plant patch's shop offers as tiles. Offer units arrive through IOfferBinder and are
 * stored as keys of offerViews with null views. AssignFacade hides the three tile templates,
 * caches their parent and the scroll helpers, runs the base setup and then CreateOffers, which
 * instantiates one tile per stored unit and picks the template by the unit's parent.
 * ReleaseChildren destroys the tiles, clears offerViews and resets the scroll views, so units must
 * be supplied again through Show before the next AssignFacade.
 */
using System;
using System.Collections.Generic;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialoguePlantPatchOverviewBase : ApplicationViewMonoBehaviour.DialogueTileObjectBase, global::Game2.IOfferBinder
	{
		/// <summary>
		/// Keys are added by Show, and their values stay null until CreateOffers stores the created
		/// tiles.
		/// </summary>
		private Dictionary<global::Nodes.Unit, ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase> offerViews = new Dictionary<global::Nodes.Unit, ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase>();
		public ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase OfferPrefab;
		public ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase OfferNoRequirementPrefab;
		public ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase OfferLimitExceededPrefab;
		/// <summary>
		/// Backing delegate for TriggerOfferUpdate; subscribers are combined into it and removed
		/// from it with += and -=.
		/// </summary>
		private global::System.Action<global::Nodes.Unit, float> offerUpdateHandlers;
		/// <summary>
		/// Taken from OfferPrefab's parent, and tiles from all three templates are created under
		/// it.
		/// </summary>
		private GameObject offerParent;
		private global::System.Collections.Generic.IEnumerable<UnityUIHelper.ResetScrollViewHelper> scrollViewHelpers;
		private global::Nodes.MapItem currentJob;
		/// <summary>
		/// Cached key selector that yields a unit's bonus Score; it is created on the first
		/// CreateOffers call.
		/// </summary>
		private static global::System.Func<global::Nodes.Unit, int> sortIndexSelector;

		protected DialoguePlantPatchOverviewBase()
		{
		}

		[global::System.Reflection.Obfuscation(Exclude = true)]
		public event global::System.Action<global::Nodes.Unit, float> TriggerOfferUpdate
		{
			add
			{
				this.offerUpdateHandlers += value;
			}
			remove
			{
				this.offerUpdateHandlers -= value;
			}
		}

		/// <summary>
		/// Declared with new, so only calls made through this type reach currentJob; calls through
		/// a base-typed reference use the base member.
		/// </summary>
		public new global::Nodes.MapItem GetContentItems()
		{
			return this.currentJob;
		}

		private void SetJob(global::Nodes.MapItem o)
		{
			this.currentJob = o;
		}

		public override void AssignFacade(global::App.Actions.ContactPresenter state)
		{
			// Resolved on the first AssignFacade and reused by later calls.
			if (null == (UnityEngine.Object) this.offerParent)
				this.offerParent = this.OfferPrefab.transform.parent.gameObject;
			// The templates stay in the hierarchy as sources for CreateOffers and are hidden so
			// they are not listed as offers themselves.
			UnityUIHelper.HidePrefabs(new GameObject[1]
			{
				this.OfferPrefab.gameObject
			});
			UnityUIHelper.HidePrefabs(new GameObject[1]
			{
				this.OfferNoRequirementPrefab.gameObject
			});
			UnityUIHelper.HidePrefabs(new GameObject[1]
			{
				this.OfferLimitExceededPrefab.gameObject
			});
			if (this.scrollViewHelpers == null)
				this.scrollViewHelpers = (global::System.Collections.Generic.IEnumerable<UnityUIHelper.ResetScrollViewHelper>) UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(this.gameObject, true);
			// The base setup runs before any tile is created. RaiseLoadStarted follows tile
			// creation, and ProcessChildren comes last, after every tile is registered as a child.
			base.AssignFacade(state);
			this.CreateOffers();
			this.RaiseLoadStarted();
			this.ProcessChildren();
		}

		public override void ReleaseChildren()
		{
			// Tiles are destroyed rather than hidden, so each AssignFacade rebuilds them from the
			// templates.
			foreach (ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase offerTileObjectBase in this.offerViews.Values)
				global::UnityEngine.Object.Destroy((global::UnityEngine.Object) offerTileObjectBase.gameObject);
			this.offerViews.Clear();
			UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers((global::System.Collections.Generic.IEnumerable<UnityUIHelper.ResetScrollViewHelper>) this.scrollViewHelpers);
			base.ReleaseChildren();
		}

		private void CreateOffers()
		{
			int i = 0;
			// The keys are copied to an array because the loop writes tiles back into offerViews.
			global::Nodes.Unit[] nArray = global::Algorithms.Enumerables.I<global::Nodes.Unit>((global::System.Collections.Generic.ICollection<global::Nodes.Unit>) this.offerViews.Keys);
			if (ApplicationViewMonoBehaviour.DialoguePlantPatchOverviewBase.sortIndexSelector == null)
				ApplicationViewMonoBehaviour.DialoguePlantPatchOverviewBase.sortIndexSelector = new global::System.Func<global::Nodes.Unit, int>(ApplicationViewMonoBehaviour.DialoguePlantPatchOverviewBase.GetSortIndex);
			// Units are walked through Enumerables.b with GetSortIndex as the selector.
			foreach (global::Nodes.Unit nj in (global::System.Collections.Generic.IEnumerable<global::Nodes.Unit>) global::Algorithms.Enumerables.b<global::Nodes.Unit, int>((global::System.Collections.Generic.IEnumerable<global::Nodes.Unit>) nArray, ApplicationViewMonoBehaviour.DialoguePlantPatchOverviewBase.sortIndexSelector))
			{
				ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase offerTileObjectBase;
				// Template choice: a parent of EffectTable.mW gets the no-requirement tile,
				// EffectTable.mx gets the limit-exceeded tile, and any other parent gets the
				// regular OfferPrefab.
				if (global::Archive.EffectTable.mW == nj.GetParent())
				{
					offerTileObjectBase = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase>(UnityUIHelper.CreateChild(this.offerParent, this.OfferNoRequirementPrefab.gameObject, false), true);
				}
				else if (global::Archive.EffectTable.mx == nj.GetParent())
				{
					offerTileObjectBase = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase>(UnityUIHelper.CreateChild(this.offerParent, this.OfferLimitExceededPrefab.gameObject, false), true);
				}
				else
				{
					offerTileObjectBase = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase>(UnityUIHelper.CreateChild(this.offerParent, this.OfferPrefab.gameObject, false), true);
				}
				// When the tile contains a custom-event button, its ObjectParameter is set to the
				// unit, so a click carries the offer it belongs to.
				if (null != (UnityEngine.Object) UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.ButtonCustomEventBase>((Component) offerTileObjectBase, true))
				{
					UnityComponentHelper.FindComponent<LifeViewMonoBehaviour.ButtonCustomEventBase>((Component) offerTileObjectBase, true).ObjectParameter = (object) nj;
				}
				global::UnityEngine.Object o1 = (global::UnityEngine.Object) offerTileObjectBase;
				string format = (string)global::Text2.Messages2.aCz();
				// i numbers the tiles in creation order, starting at 0.
				o1.name = string.Format(format, (object)i++);
				offerTileObjectBase.AssignOfferItem(nj);
				offerTileObjectBase.gameObject.SetActive(true);
				// The indexer replaces the null placeholder that Show stored for this unit.
				this.offerViews[nj] = offerTileObjectBase;
				((LifeViewMonoBehaviour.DialogueBase) this).GetChildDialogues().Add((LifeViewMonoBehaviour.DialogueBase) offerTileObjectBase);
			}
		}

		public void Show(System.Collections.Generic.IEnumerable<global::Nodes.Unit> o)
		{
			// Uses Dictionary.Add, so a unit passed twice, or passed again before ReleaseChildren
			// clears the map, throws ArgumentException.
			foreach (global::Nodes.Unit nj in o)
				this.offerViews.Add(nj, (ApplicationViewMonoBehaviour.DialogueShopOfferTileObjectBase) null);
		}

		/// <summary>
		/// Both IOfferBinder members forward to Show.
		/// </summary>
		void global::Game2.IOfferBinder.A(System.Collections.Generic.IEnumerable<global::Nodes.Unit> o) { this.Show(o); }
		void global::Game2.IOfferBinder.SetOffers(System.Collections.Generic.IEnumerable<global::Nodes.Unit> o) { this.Show(o); }

		private static int GetSortIndex(global::Nodes.Unit o)
		{
			// The key is the Score of the unit's bonus, read through ModelEntity.
			return ((global::Core.ModelEntity) o.GetBonus()).Score;
		}
	}
}
