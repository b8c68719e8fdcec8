/*
 * Collects gacha offers (ShortcutKey.JN, from the view's footprint) and VIP gacha offers
 * (ShortcutKey.JO, from the TimedNode's item map), requests items for their overspent bindings,
 * and loads the view once every request has answered. HandleBack counts the non-empty families in
 * pendingLoads, each ApplySelection call decrements it, and RefreshComponents resets that state.
 * After NotifyReady binds the lists to view components, window state changes and SetItem calls
 * send a BatchUpdateRequest over both offer lists. Its callback re-initializes the dialog's
 * children, and OnEvent routes the button events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Core;
using App.Scenes;
using App.Views;
using Commands;
using Configuration;
using Core;
using Handlers;
using static LifeViewMonoBehaviour;
using Models;
using AnimationData;

namespace Nodes
{
    public class PartnerDialogueState : Views.ViewBase
    {
        private readonly List<Unit> gachaOffers = new List<Unit>();
        private readonly List<Unit> vipGachaOffers = new List<Unit>();
        /// <summary>
        /// Units delivered by ItemRequest callbacks; once its count equals the number of requests,
        /// the view is loaded.
        /// </summary>
        private readonly List<Unit> acceptedItems = new List<Unit>();
        /// <summary>
        /// Number of families still waiting for ApplySelection, from 0 to 2.
        /// </summary>
        private short pendingLoads;

        public PartnerDialogueState([NotNull] PanelHost stageContext, string argName, [NotNull] MapItem space)
            : base(stageContext, argName, space)
        {
        }

        /// <summary>
        /// State is reset before the base refresh so that a new resolution does not mix with units
        /// from the previous one.
        /// </summary>
        public override void RefreshComponents()
        {
            gachaOffers.Clear();
            vipGachaOffers.Clear();
            acceptedItems.Clear();
            pendingLoads = 0;

            base.RefreshComponents();
        }

        protected override void HandleBack()
        {
            var masters = new List<Component2>();
            var gachaOfferMasters = ((Sessions.RequirementNode)View().GetFootprint()).GetItemsForFamily(ShortcutKey.JN);
            var vipGachaOfferMasters =
                ((object) View() as TimedNode).BuildItemMap(ShortcutKey.JO);

            var enumerableVipGachaOfferMasters = new List<Component2>();
            // The map's value lists are flattened into one list so that its size can be counted
            // like the gacha family.
            foreach (var vipGachaOfferTypeMaster in vipGachaOfferMasters)
                enumerableVipGachaOfferMasters.AddRange(vipGachaOfferTypeMaster.Value);
            masters.AddRange(enumerableVipGachaOfferMasters);
            masters.AddRange(gachaOfferMasters);

            gachaOffers.Clear();
            vipGachaOffers.Clear();
            acceptedItems.Clear();
            pendingLoads = 0;

            if (0 < gachaOfferMasters.Count) ++pendingLoads;
            if (0 < enumerableVipGachaOfferMasters.Count) ++pendingLoads;
            // With no masters, no ApplySelection would follow, so the view loads directly.
            if (0 < pendingLoads)
            {
                RaiseItemsChanged(masters);
            }
            else
            {
                LoadView(viewKey);
            }
        }

        public override void ApplySelection(ICollection<Unit> offer)
        {
            gachaOffers.AddRange(Enumerables.H(offer, IsGachaOffer));
            vipGachaOffers.AddRange(Enumerables.H(offer, IsVipGachaOffer));
            // marge is rebuilt from both lists on every call, but it is used only once
            // pendingLoads reaches zero, when it holds the units of both families.
            var marge = Enumerables.i(gachaOffers);
            marge.AddRange(vipGachaOffers);

            --pendingLoads;
            if (pendingLoads == 0)
            {
                var targetCards = new List<ItemRequest>();

                // Each overspent binding of each unit becomes an ItemRequest for the item owned by
                // its node, with the deficit as the count; nodes without such an item are skipped.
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
                            // All requests are built before any is dispatched, so this comparison
                            // uses the final request count.
                            if (acceptedItems.Count == targetCards.Count)
                                LoadView(viewKey);
                        }
                    });
                }

                if (targetCards.Count <= 0)
                    LoadView(viewKey);
                else
                {
                    foreach (var t in targetCards)
                        ((Context<PanelHost>) ownerHost).b().A(t);
                }
            }
        }

        /// <summary>
        /// A batch update for the current offers is requested before the base handling of the item.
        /// </summary>
        public override void SetItem(Unit o)
        {
            RequestBatchUpdate();
            base.SetItem(o);
        }

        protected override void NotifyReady()
        {
            var dv = ((WidgetBase) this).View().FindComponent<Hud.IUpgradeOffers>(false) as Hud.IUpgradeOffers;
            dv.B(gachaOffers);

            var de = ((WidgetBase) this).View().FindComponent<Hud.IProduceOffers>(false) as Hud.IProduceOffers;
            de.a(vipGachaOffers);

            var p = ((WidgetBase) this).View().FindComponent<Game2.IOfferBinder>(false) as Game2.IOfferBinder;
            p.A(acceptedItems);

            var hi = ((WidgetBase) this).View().FindComponent<Hud.IOfferReceiver>(false) as Hud.IOfferReceiver;
            // The receiver first gets the footprint block; OnOfferPicked later passes the picked
            // payload to the same receiver.
            hi.A(new Block[] {View().GetFootprint()});

            // The state-change handler is attached after base.NotifyReady, so each later change
            // that leaves the window active and enabled requests a batch update.
            base.NotifyReady();
            ((WidgetBase) this).View().StateChanged(OnWindowStateChanged);
        }

        protected override void OnEvent(object o, Game2.PayloadEventArgs p)
        {
            switch (p.GetSource())
            {
                case Game2.ButtonAction.TU:
                    // When Enumerables.d of the host's name yields this state and the label
                    // differs from Text2.Messages2.uw(), a view is created for the label;
                    // otherwise the event goes to the base trigger.
                    if (Enumerables.d(ownerHost.GetName()) == this && string.Compare(Text2.Messages2.uw(), p.GetLabel()) != 0)
                    {
                        ownerHost.CreateView(Text2.Messages2.UW(), p.GetLabel(), (QuantifiedNode) View(), null);
                    }
                    else
                    {
                        base.RaiseTrigger(this, p);
                    }

                    break;

                case Game2.ButtonAction.TW:
                    // Picked offers are handled here rather than raised to the base.
                    OnOfferPicked(o, p);
                    break;

                default:
                    base.RaiseTrigger(this, p);
                    break;
            }
        }

        private void OnOfferPicked(object o, Game2.PayloadEventArgs p)
        {
            var td = ((WidgetBase) this).View().FindComponent<Hud.IOfferReceiver>(false) as Hud.IOfferReceiver;
            td.A(new object[] {p.GetPayload()});

            // Looks up the DialogueBase on the window's game object, with the search flag set to
            // true, and re-initializes its children after the pick.
            Life.Unity.Utility.UnityGameObjectHelper.FindComponent<DialogueBase>(((UnityEngine.Component) ((Table<WidgetWindow, WidgetWindowBase>) ((WidgetBase) this).View()).B()).gameObject, true)
                .InitializeChildren();
        }

        private void RequestBatchUpdate()
        {
            ((Context<PanelHost>) ownerHost).b().A(new BatchUpdateRequest
            {
                Items = Enumerables.A(Enumerables.A<Unit>((IEnumerable) vipGachaOffers), Enumerables.A<Unit>((IEnumerable) gachaOffers)),
                Callback = OnBatchUpdated
            });
        }

        private void OnWindowStateChanged(object o, EventArgs p)
        {
            // A batch update is requested only when the window is both active and enabled.
            if (((WidgetBase) this).View().IsActive() &&
                ((WidgetBase) this).View().IsEnabled())
            {
                RequestBatchUpdate();
            }
        }

        private bool IsGachaOffer(Unit q)
        {
            return ((ModelEntity) q.GetBonus()).Category == ShortcutKey.JN;
        }

        private bool IsVipGachaOffer(Unit q)
        {
            return ((ModelEntity) q.GetBonus()).Category == ShortcutKey.JO;
        }

        private bool HasShortfall(CostedNode.CostSummary q)
        {
            return q.IsOverspent();
        }

        private void OnBatchUpdated(IEnumerable<Unit> o)
        {
            // The null check skips re-initialization when no view exists at the time the batch
            // result arrives.
            if (((WidgetBase) this).View() != null)
                Life.Unity.Utility.UnityGameObjectHelper.FindComponent<DialogueBase>(((UnityEngine.Component) ((Table<WidgetWindow, WidgetWindowBase>) ((WidgetBase) this).View()).B()).gameObject, true).InitializeChildren();
        }
    }
}
