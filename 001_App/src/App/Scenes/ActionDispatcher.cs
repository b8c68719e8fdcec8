/*
 * Opens scenes for a map item when a UnitPartHolder event arrives. A Use press looks in the item's
 * parent store for an Action-category component whose children include the item's footprint. It
 * sends an ItemRequest for that component, and the request's callback opens either a trade widget
 * or a plain list widget, depending on the returned unit's parent. An Inspect press opens an
 * action widget directly. Activate attaches the subscription, so no messages reach HandleMessage
 * before it runs.
 */
using System;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Threading;
using App.Views;
using Archive;
using Commands;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Models;
using Nodes;
using Sessions;
using Text2;
using TutorialSteps;

namespace App.Scenes
{
    public sealed class ActionDispatcher : ViewMediator<ActionDispatcher>
    {
        /// <summary>
        /// Only the UnitPartHolder key is attached, so every message reaching HandleMessage is
        /// expected to carry that key.
        /// </summary>
        public override void Activate()
        {
            ((Context<ActionDispatcher>)this).GetEvents().Attach(this, new string[] { EventKey<UnitPartHolder>.Key });
        }

        public override void HandleMessage(IMessage message)
        {
            if (((IMessage)message).GetKey() == EventKey<UnitPartHolder>.Key)
            {
                UnitPartHolder holder = message as UnitPartHolder;
                // Only Use and Inspect lead anywhere; any other ButtonAction in the holder is
                // silently ignored.
                switch (holder.part)
                {
                    case ButtonAction.Use:
                        RequestActions(holder.unit);
                        break;
                    case ButtonAction.Inspect:
                        ShowActions(holder.unit);
                        break;
                }
            }
        }

        public override void GetSettings()
        {
            NotifyListeners();
        }

        public override void GetContext()
        {
        }

        private void RequestActions(MapItem item)
        {
            // Takes the first Action-category component in the parent store's section whose
            // children contain this item's footprint. When nothing matches, candidate is null and
            // no request is sent, so the press has no visible effect.
            Component2 candidate = Enumerables.FirstOrDefault<Component2>(((EntityRegistry<Component2>)((MessageBase)item).GetParent().Store.Section12()).GetItem(), component => ((ModelEntity)component).Category == ShortcutKey.Action && component.Children().Contains((RequirementNode)item.GetFootprint()));
            if (null != candidate)
            {
                ((Context<ActionDispatcher>)this).GetCommands().Send(new ItemRequest()
                {
                    Item = candidate,
                    Callback = unit =>
                    {
                        // The callback receives the unit produced for the request; a unit whose
                        // parent is EffectTable.Trader gets the trade widget and any other unit
                        // gets the list widget.
                        if (EffectTable.Trader == unit.GetParent())
                        {
                            var widget = new EntityWidget(this, GetName(), Messages2.TradeWidgetView(), Messages2.TradeWidgetTitle(), item, unit, (sender, args) =>
                            {
                                // Of the widget's button events, only TradeClick publishes an
                                // OwnerDisplayHolder for the item, carrying a ValidatedActorEvent
                                // built from the unit.
                                if (ButtonAction.TradeClick == args.GetSource())
                                {
                                    ((Dispatcher)((Context<ActionDispatcher>)this).GetEvents()).Publish(new OwnerDisplayHolder() { owner = item, displayInfo = new ValidatedActorEvent(unit) });
                                }
                            });
                            PropertyBag parameters = new PropertyBag(new PropertyBag[0]);
                            // The footprint description is localized through the name's cache and
                            // stored under DescriptionKey before the scene request, so the widget
                            // has it when shown.
                            parameters.Put(Messages2.DescriptionKey(), ((TrackerBase)GetName()).Cache().Localize(((RequirementNode)item.GetFootprint()).Description));
                            widget.SetParameters(parameters);
                            ((Dispatcher)((Context<ActionDispatcher>)this).GetEvents()).Publish(new SceneRequest(widget, this, new object[] { candidate }));
                        }
                        else
                        {
                            // In both branches the candidate component is passed as the only scene
                            // argument.
                            var list = new ItemListWidget(this, GetName(), Messages2.ListWidgetView(), Messages2.ListWidgetTitle(), unit, null);
                            ((Dispatcher)((Context<ActionDispatcher>)this).GetEvents()).Publish(new SceneRequest(list, this, new object[] { candidate }));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The action widget is built with no item or unit and the scene request has no arguments,
        /// so the widget shown does not depend on the item passed in.
        /// </summary>
        private void ShowActions(MapItem item)
        {
            ((Dispatcher)((Context<ActionDispatcher>)this).GetEvents()).Publish(new SceneRequest(new ActionWidget(this, GetName(), Messages2.ActionWidgetView(), Messages2.ActionWidgetTitle(), null, null), this, null));
        }
    }
}
