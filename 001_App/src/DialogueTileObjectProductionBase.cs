/*
 * Collects production slots and upgrade offers through the interface setters. When map items are
 * shown, it binds production info for one of them. AssignFacade binds the slots before the base
 * setup and then raises the load start and processes children, so the slots must be supplied
 * before AssignFacade.
 */
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract partial class DialogueTileObjectProductionBase : ApplicationViewMonoBehaviour.DialogueTileObjectBase, global::Game2.IOfferBinder, global::Hud.IProductionHandler
	{
		protected IEnumerable<global::Nodes.Unit> ProductionSlots;
		protected IEnumerable<global::Nodes.Unit> upgradeOffers;
		private static global::System.Func<LifeViewMonoBehaviour.ButtonCustomEventBase, bool> ButtonPredicate;
		private static global::System.Func<global::Handlers.CostedNode.CostSummary, bool> ItemPredicate;

		public override void AssignFacade(global::App.Actions.ContactPresenter state)
		{
			// BindSlots runs before base.AssignFacade and uses the slots supplied through Show.
			this.BindSlots();
			base.GetRequiredComponent(false);
			base.AssignFacade(state);
			this.RaiseLoadStarted();
			this.ProcessChildren();
		}

		public void Show(IEnumerable<global::Nodes.Unit> o)
		{
			this.ProductionSlots = o;
		}

		public void SetUpgradeOffers(IEnumerable<global::Nodes.Unit> o)
		{
			this.upgradeOffers = o;
		}

		void global::Game2.IOfferBinder.A(IEnumerable<global::Nodes.Unit> o) { this.Show(o); }
		void global::Game2.IOfferBinder.SetOffers(IEnumerable<global::Nodes.Unit> o) { this.Show(o); }
		/// <summary>
		/// IProductionHandler.a feeds upgrade offers, not slots.
		/// </summary>
		void global::Hud.IProductionHandler.a(IEnumerable<global::Nodes.Unit> o) { this.SetUpgradeOffers(o); }

		public override void Show(IEnumerable<global::Nodes.MapItem> o)
		{
			// The base class stores the items first, then BindProductionInfo receives one of them.
			base.Show(o);
			this.BindProductionInfo(global::Algorithms.Enumerables.c<global::Nodes.MapItem>(o));
		}
	}
}
