/*
 * Runs an interactive placement of one map item. A UnitEffectHolder starts it: the item becomes
 * current, the window is added to the catalog, and a TileMover is moved onto the item. Later
 * OwnerDisplayHolder events for that same item either confirm with an ActionEvent, which sends a
 * persisted MoveRequest, or cancel with a StopEvent, which drops the item's view from the context.
 * Both paths end by clearing and stopping the mover and detaching the window. GetSettings creates
 * the mover, so it must run before any placement begins; GetContext unhooks the arrival handler.
 */
using System;
using App.Actions;
using App.Core;
using App.Threading;
using App.Views;
using Archive;
using Game2;
using Handlers;
using Hud;
using Logging;
using Messages;
using Nodes;
using Sessions;
using TutorialSteps;

namespace App.Scenes
{
    public sealed class PlacementController : ViewMediator<PlacementController>
    {
        /// <summary>
        /// The window is shown only for the duration of a placement; it is added under windowName
        /// and detached on confirm or cancel.
        /// </summary>
        private readonly WidgetWindow window;
        private readonly string windowName;
        private TileMover mover;
        /// <summary>
        /// Set by BeginPlacement; it is compared by reference against each OwnerDisplayHolder owner
        /// so that display events for other items are ignored.
        /// </summary>
        private MapItem current;

        public PlacementController(WidgetWindow window, string windowName)
        {
            this.window = window;
            this.windowName = windowName;
        }

        public override void Activate()
        {
            ((Context<PlacementController>)this).GetEvents().Attach(this, new string[] { EventKey<UnitEffectHolder>.Key, EventKey<OwnerDisplayHolder>.Key, EventKey<ItemRefreshed>.Key });
        }

        public override void HandleMessage(IMessage message)
        {
            if (EventKey<UnitEffectHolder>.Key == ((IMessage)message).GetKey())
            {
                UnitEffectHolder holder = message as UnitEffectHolder;
                BeginPlacement(holder.unit);
                return;
            }
            if (EventKey<ItemRefreshed>.Key == ((IMessage)message).GetKey())
            {
                return;
            }
            if (EventKey<OwnerDisplayHolder>.Key == ((IMessage)message).GetKey())
            {
                OwnerDisplayHolder display = message as OwnerDisplayHolder;
                if (display.owner == current)
                {
                    // ActionEvent is tested first and returns, so StopEvent is only considered
                    // otherwise; any other displayInfo type for the current item does nothing.
                    if (TypeUtil.Is<ActionEvent>(display.displayInfo))
                    {
                        ActionEvent action = display.displayInfo as ActionEvent;
                        Confirm(display.owner as MapItem, action);
                        return;
                    }
                    if (TypeUtil.Is<StopEvent>(display.displayInfo))
                    {
                        Cancel(display.owner as MapItem);
                    }
                }
            }
        }

        public override void GetSettings()
        {
            // The mover exists only from here on, and OnArrived is wired at the same time, so
            // arrivals before GetSettings cannot be observed.
            mover = new TileMover(this);
            mover.AddTileArrived(OnArrived);
            NotifyListeners();
        }

        public override void GetContext()
        {
            mover.RemoveTileArrived(OnArrived);
        }

        private void BeginPlacement(MapItem item)
        {
            current = item;
            GetName().Catalog().AddChildWidget(window, windowName);
            // Any previous movement is halted before the mover is retargeted to the new item.
            mover.Stop(true);
            mover.MoveTo(item, true);
        }

        private void Confirm(MapItem item, ActionEvent action)
        {
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new UnitRefHolder() { unit = item });
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new SceneStateMarkerA());
            ((Context<PlacementController>)this).GetCommands().Send(new MoveRequest() { node = item, location = action.source, x = action.amount, y = action.maxAmount, flags = action.kind, persist = true });
            // A MoveRequest is sent before the mover is released. Its location comes from
            // action.source, x and y from amount and maxAmount, and flags from kind. The mover is
            // then cleared with false, where Cancel passes true.
            mover.MoveTo(null, false);
            mover.Stop(false);
            GetName().Catalog().DetachWidget(window);
        }

        private void Cancel(MapItem item)
        {
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new UnitRefHolder() { unit = item });
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new SceneStateMarkerA());
            // The view is extracted only when the context holds one for the item, so cancelling an
            // item without a view still runs the remaining cleanup.
            if (GetName().Context().Contains(item))
            {
                GetName().Context().Extract(item);
            }
            mover.MoveTo(null, true);
            mover.Stop(false);
            GetName().Catalog().DetachWidget(window);
        }

        /// <summary>
        /// Each arrival publishes a 0.3 second move tween for the arrived node, a
        /// SceneStateMarkerB, and a route offering TradeClick, Rotate and Cancel buttons, in that
        /// order.
        /// </summary>
        private void OnArrived(object sender, TileMover.TileArrivedEventArgs args)
        {
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new MoveTweenData() { Target = args.Node() as MapItem, Duration = 0.3f });
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new SceneStateMarkerB());
            ((Dispatcher)((Context<PlacementController>)this).GetEvents()).Publish(new UnitRouteHolder() { unit = args.Node() as MapItem, routePoints = new ButtonAction[] { ButtonAction.TradeClick, ButtonAction.Rotate, ButtonAction.Cancel } });
        }
    }
}
