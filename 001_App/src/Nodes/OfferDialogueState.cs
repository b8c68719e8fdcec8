/*
 * Resolves the offer masters of one family, chosen in the constructor, into units, loads the view
 * with them, and passes progress updates from the view's offer component on to the owner host.
 */
using System;
using System.Collections.Generic;
using App.Actions;
using App.Scenes;
using Core;
using static LifeViewMonoBehaviour;

namespace Nodes
{
    public class OfferDialogueState : Views.ViewBase
    {
        private readonly ShortcutKey offerType;
        private ICollection<Unit> offers;

        public OfferDialogueState([NotNull] PanelHost stageContext, ShortcutKey masterType, string argName, [NotNull] MapItem space)
            : base(stageContext, argName, space)
        {
            offerType = masterType;
        }

        protected override void HandleBack()
        {
            // Raising ItemsChanged leads to ApplySelection, which stores the units and loads the
            // view.
            var masters = ((Sessions.RequirementNode)View().GetFootprint()).GetItemsForFamily(offerType);
            RaiseItemsChanged(masters);
        }

        public override void ApplySelection(ICollection<Unit> offer)
        {
            offers = offer;
            LoadView(viewKey);
        }

        protected override void NotifyReady()
        {
            var p = ((WidgetBase) this).View().FindComponent<Hud.IOfferUpdateSource>(false) as Hud.IOfferUpdateSource;
            p.SetOffers(offers);
            p.TriggerOfferUpdate += OnTriggerOfferUpdate;
            base.NotifyReady();
        }

        private void OnTriggerOfferUpdate(Unit offer, float duration)
        {
            // Keeps the duration at least 1e-7, so a duration of 0 or below reaches
            // SetItemProgress as 1e-7.
            var d = Math.Max(duration, 1e-7f);
            ownerHost.SetItemProgress(offer, d);
        }
    }
}
