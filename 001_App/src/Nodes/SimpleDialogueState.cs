/*
 * Resolves the view's ShortcutKey.Jo offer masters into units and binds them to the view's offer
 * binder; when that family is empty, it loads the view directly.
 */
using System;
using System.Collections.Generic;
using App.Actions;
using App.Scenes;
using Core;
using static LifeViewMonoBehaviour;

namespace Nodes
{
    public sealed class SimpleDialogueState : Views.ViewBase
    {
        private ICollection<Unit> offers;

        public SimpleDialogueState([NotNull] PanelHost stageContext, string argName, [NotNull] MapItem space)
            : base(stageContext, argName, space)
        {
        }

        protected override void HandleBack()
        {
            var masters = ((Sessions.RequirementNode)View().GetFootprint()).GetItemsForFamily(ShortcutKey.Jo);
            if (0 < masters.Count)
            {
                RaiseItemsChanged(masters);
            }
            else
            {
                // No ApplySelection follows here, so offers keeps its previous value, null on
                // first use, when NotifyReady binds it.
                LoadView(viewKey);
            }
        }

        public override void ApplySelection(ICollection<Unit> offer)
        {
            offers = offer;
            // The units are stored before loading so that NotifyReady can bind them.
            LoadView(viewKey);
        }

        protected override void NotifyReady()
        {
            var p = ((WidgetBase) this).View().FindComponent<Game2.IOfferBinder>(false) as Game2.IOfferBinder;
            p.A(offers);
            base.NotifyReady();
        }
    }
}
