/*
 * Resolves two families of offer masters, ShortcutKey.Jq and ShortcutKey.JN, into units, then
 * requests items for every overspent cost binding before it loads its view. HandleBack reads the
 * masters, counts the non-empty families in pendingLoads and raises ItemsChanged. Each
 * ApplySelection call sorts the returned units into primaryItems and secondaryItems and decrements
 * the counter. When the counter reaches zero, ItemRequests are dispatched and the view loads once
 * every callback has answered; NotifyReady then hands the three lists to components on the view.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Scenes;
using Commands;
using Configuration;
using Core;
using Handlers;
using static LifeViewMonoBehaviour;
using Models;
using AnimationData;

namespace Nodes
{
    public class ChoiceDialogueState : Views.ViewBase
    {
        /// <summary>
        /// When true and the view is a TimedNode, masters are read from its parent rather than from
        /// the view's footprint.
        /// </summary>
        private readonly bool checkVipOffers;
        protected readonly List<Unit> primaryItems = new List<Unit>();
        protected readonly List<Unit> secondaryItems = new List<Unit>();
        private readonly List<Unit> acceptedItems = new List<Unit>();
        /// <summary>
        /// Number of master families still waiting for ApplySelection, from 0 to 2. For example,
        /// with both families non-empty it starts at 2, the first ApplySelection leaves 1, and only
        /// the second triggers the requests.
        /// </summary>
        private short pendingLoads;

        public ChoiceDialogueState(PanelHost stageContext, string argName, [NotNull] MapItem space, bool checkVip)
            : base(stageContext, argName, space)
        {
            checkVipOffers = checkVip;
        }

        protected override void HandleBack()
        {
            var masters = new List<Component2>();

            IList<Component2> vipGachaMasters, gachaMasters;
            if (checkVipOffers)
            {
                var go = (object) View() as TimedNode;
                if (null != go)
                {
                    vipGachaMasters = ((Sessions.RequirementNode) go.GetParent()).GetItemsForFamily(ShortcutKey.Jq);
                    gachaMasters = ((Sessions.RequirementNode) go.GetParent()).GetItemsForFamily(ShortcutKey.JN);
                }
                else
                {
                    vipGachaMasters = ((Sessions.RequirementNode) View().GetFootprint()).GetItemsForFamily(ShortcutKey.Jq);
                    gachaMasters = ((Sessions.RequirementNode) View().GetFootprint()).GetItemsForFamily(ShortcutKey.JN);
                }
            }
            else
            {
                vipGachaMasters = ((Sessions.RequirementNode) View().GetFootprint()).GetItemsForFamily(ShortcutKey.Jq);
                gachaMasters = ((Sessions.RequirementNode) View().GetFootprint()).GetItemsForFamily(ShortcutKey.JN);
            }

            masters.AddRange(vipGachaMasters);
            masters.AddRange(gachaMasters);

            // The lists are cleared before each resolution so that a repeated HandleBack does not
            // pile up units.
            primaryItems.Clear();
            secondaryItems.Clear();
            acceptedItems.Clear();

            pendingLoads = 0;
            if (0 < vipGachaMasters.Count) ++pendingLoads;
            if (0 < gachaMasters.Count) ++pendingLoads;

            if (0 < pendingLoads)
            {
                RaiseItemsChanged(masters);
            }
            else
            {
                // With no masters, nothing would call ApplySelection, so the view is loaded
                // directly with empty lists.
                LoadView(viewKey);
            }
        }

        public override void ApplySelection(ICollection<Unit> offer)
        {
            // Each call is filtered by both categories, so the order in which the families arrive
            // does not matter.
            primaryItems.AddRange(Enumerables.H(offer, IsVipGachaOffer));
            secondaryItems.AddRange(Enumerables.H(offer, IsGachaOffer));

            --pendingLoads;
            if (pendingLoads == 0)
            {
                var marge = new List<Unit>();
                marge.AddRange(primaryItems);
                marge.AddRange(secondaryItems);

                var targetCards = new List<ItemRequest>();

                // Every overspent binding of every collected unit becomes a request for the item
                // owned by its node, with the deficit as the count; bindings whose node owns no
                // item are skipped.
                foreach (var mo in marge)
                foreach (var mr in Enumerables.H(mo.bindings, HasShortfall))
                {
                    var c = ((TrackerBase) scope).Store().Section12()
                        .FindByOwner(mr.GetNode());
                    if (null == c) continue;
                    targetCards.Add(new ItemRequest
                    {
                        Item = ((TrackerBase) scope).Store().Section12()
                            .FindByOwner(mr.GetNode()),
                        Count = (ushort) mr.GetDeficit(),
                        Callback = o =>
                        {
                            acceptedItems.Add(o);
                            // All requests are built before any is dispatched, so
                            // targetCards.Count is already final when the callbacks compare
                            // against it.
                            if (acceptedItems.Count == targetCards.Count)
                                LoadView(viewKey);
                        }
                    });
                }

                // With no shortfalls there is nothing to wait for, so the view loads at once.
                if (targetCards.Count <= 0)
                    LoadView(viewKey);
                else
                {
                    foreach (var t in targetCards)
                        ((Context<PanelHost>) ownerHost).b().A(t);
                }
            }
        }

        protected override void NotifyReady()
        {
            var p = ((WidgetBase) this).View().FindComponent<Hud.IOfferUpdateSource>(false) as Hud.IOfferUpdateSource;
            p.SetOffers(primaryItems.AsReadOnly());

            var dv = ((WidgetBase) this).View().FindComponent<Game2.IOfferBinder>(false) as Game2.IOfferBinder;
            dv.A(secondaryItems.AsReadOnly());

            // The production handler is looked up with true and may be absent; only this one of
            // the three lookups is checked for null.
            var de = ((WidgetBase) this).View().FindComponent<Hud.IProductionHandler>(true) as Hud.IProductionHandler;
            if (null != de)
                de.a(acceptedItems.AsReadOnly());

            base.NotifyReady();
        }

        private bool IsVipGachaOffer(Unit q)
        {
            return ((ModelEntity) q.GetBonus()).Category == ShortcutKey.Jq;
        }

        private bool IsGachaOffer(Unit q)
        {
            return ((ModelEntity) q.GetBonus()).Category == ShortcutKey.JN;
        }

        private bool HasShortfall(CostedNode.CostSummary q)
        {
            return q.IsOverspent();
        }
    }
}
