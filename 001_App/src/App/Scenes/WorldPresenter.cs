/*
 * Connects model events to per-item behaviour dispatchers through an EventRouter. Each map item is
 * registered under a shared node-set dispatcher chosen from its footprint category. Subscribed
 * messages become targeted router dispatches. Placements, styles and refresh requests are queued
 * into pending collections that GetTransform drains later. GetSettings builds the loader and
 * router from the factories, registers the tracked root's items and sends a RefreshRequest;
 * messages that touch the router or loader need it to have run. Enter and Exit events follow
 * changes to the tracked item set, and two named EventPayloads pause and resume that tracking.
 * Loaded tiles are republished as a ScreenRequest and an OwnerDisplayHolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Core;
using App.Threading;
using App.Views;
using Archive;
using Common2;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Messages;
using Nodes;
using Sessions;
using Text2;
using TutorialSteps;
using Views;

namespace App.Scenes
{
    public sealed class WorldPresenter : ViewMediator<WorldPresenter>
    {
        /// <summary>
        /// One dispatcher per node-set type, created on first use and shared by every item that
        /// maps to that type.
        /// </summary>
        private readonly IDictionary<Type, EventDispatcher> dispatchers = new Dictionary<Type, EventDispatcher>();
        private readonly Func<ISession, EventRouter> routerFactory;
        private readonly Func<WorldPresenter, TileViewLoader> loaderFactory;
        /// <summary>
        /// Previous items from ItemPlaced that the loader did not yet count as loaded; GetTransform
        /// registers them.
        /// </summary>
        private readonly HashSet<MapItem> pendingLoads = new HashSet<MapItem>();
        /// <summary>
        /// A set, so an item queued by both an Inactive style and an ItemPlaced is refreshed once.
        /// </summary>
        private readonly HashSet<MapItem> pendingRefreshes = new HashSet<MapItem>();
        private readonly List<StyleApplied> pendingStyles = new List<StyleApplied>();
        private EventRouter router;
        private IList<MapItem> trackedObjects = new List<MapItem>();
        private TileViewLoader loader;
        private SecondaryItem root;
        /// <summary>
        /// While false, ItemsChanged is ignored entirely and trackedObjects keeps its last
        /// snapshot.
        /// </summary>
        private bool trackingEnabled = true;

        public WorldPresenter(Func<WorldPresenter, TileViewLoader> loaderFactory, Func<ISession, EventRouter> routerFactory)
        {
            this.loaderFactory = loaderFactory;
            this.routerFactory = routerFactory;
        }

        public override void Activate()
        {
            ((Context<WorldPresenter>)this).GetEvents().Attach(this, new string[]
            {
                EventKey<ItemBatchMessage>.Key,
                EventKey<ItemsChanged>.Key,
                EventKey<StyleApplied>.Key,
                EventKey<AppearanceApplied>.Key,
                EventKey<ItemPlaced>.Key,
                EventKey<UnitNamedHolder>.Key,
                EventKey<UnitQueueHolder>.Key,
                EventKey<UnitHolderY>.Key,
                EventKey<ViewReadyMessage>.Key,
                EventKey<OwnerDisplayHolder>.Key,
                EventKey<EventPayload>.Key
            });
        }

        public override void HandleMessage(IMessage message)
        {
            // A NullReferenceException raised while handling any message is rethrown wrapped in an
            // Exception whose text includes the message, keeping the original as inner exception.
            try
            {
                if (((IMessage)message).GetKey() == EventKey<ViewReadyMessage>.Key)
                {
                    ViewReadyMessage ready = message as ViewReadyMessage;
                    // Enter is sent only for a MapItem location with no label; other ready
                    // messages are ignored.
                    if (null != ready.Location && TypeUtil.Is<MapItem>(ready.Location) && string.IsNullOrEmpty(ready.Label))
                    {
                        router.Dispatch(ready.Location as MapItem, new TargetedEvent(SlotKind.Enter));
                    }
                }
                else if (((IMessage)message).GetKey() == EventKey<ItemsChanged>.Key)
                {
                    // For example, with tracked [A, B] and current [B, C], A gets Exit, then B and
                    // C both get Enter, since Enter goes to every current item, not only new ones.
                    // After a pause, the comparison on resume is against the snapshot taken before
                    // pausing.
                    if (trackingEnabled)
                    {
                        IList<MapItem> current = ((Context<WorldPresenter>)this).GetModels().Get<TrackedItems>().Fetch<MapItem>();
                        IEnumerable<MapItem> removed = Enumerables.Where<MapItem>(trackedObjects, item => !current.Contains(item));
                        foreach (MapItem item in removed)
                        {
                            router.Dispatch(item, new TargetedEvent(SlotKind.Exit));
                        }
                        foreach (MapItem item in current)
                        {
                            router.Dispatch(item, new TargetedEvent(SlotKind.Enter));
                        }
                        trackedObjects = current;
                    }
                }
                else if (((IMessage)message).GetKey() == EventKey<StyleApplied>.Key)
                {
                    StyleApplied styled = message as StyleApplied;
                    // An Inactive style also schedules the element for refresh. Every style event
                    // is queued, so a style dispatch still happens in GetTransform before that
                    // refresh.
                    if (styled.Style == ErrorCode.Inactive)
                    {
                        pendingRefreshes.Add(styled.Element);
                    }
                    pendingStyles.Add(styled);
                }
                else if (((IMessage)message).GetKey() == EventKey<AppearanceApplied>.Key)
                {
                    AppearanceApplied applied = message as AppearanceApplied;
                    router.Dispatch(applied.Element, new TargetedEvent(SlotKind.Appearance, applied.Appearance));
                }
                else if (((IMessage)message).GetKey() == EventKey<ItemPlaced>.Key)
                {
                    ItemPlaced placed = message as ItemPlaced;
                    // A Previous item the loader already counts as loaded is repositioned now;
                    // otherwise it waits for GetTransform to register it. A non-null Next is
                    // queued for refresh.
                    if (loader.IsLoaded(placed.Previous))
                    {
                        loader.LoadObjects(new MapItem[] { placed.Previous });
                    }
                    else
                    {
                        pendingLoads.Add(placed.Previous);
                    }
                    if (null != placed.Next)
                    {
                        pendingRefreshes.Add(placed.Next);
                    }
                }
                else if (((IMessage)message).GetKey() == EventKey<UnitNamedHolder>.Key)
                {
                    UnitNamedHolder named = message as UnitNamedHolder;
                    // A prefab is requested only when a name is given and the unit already has a
                    // router registration.
                    if (!string.IsNullOrEmpty(named.name) && this.IsRegistered(named.unit))
                    {
                        loader.RequestPrefab(named.unit, named.name, named.index);
                    }
                }
                else if (((IMessage)message).GetKey() == EventKey<UnitQueueHolder>.Key)
                {
                    UnitQueueHolder queued = message as UnitQueueHolder;
                    // A dispatcher wrapping the supplied queue is registered for the unit, and a
                    // CompleteEvent is then dispatched to it.
                    this.RegisterQueue(queued.unit, queued.queue);
                    router.Dispatch(queued.unit, new CompleteEvent());
                }
                else if (((IMessage)message).GetKey() == EventKey<UnitHolderY>.Key)
                {
                    UnitHolderY holder = message as UnitHolderY;
                    this.Unregister(holder.unit);
                }
                else if (((IMessage)message).GetKey() == EventKey<OwnerDisplayHolder>.Key)
                {
                    OwnerDisplayHolder display = message as OwnerDisplayHolder;
                    router.Dispatch(display.owner as MapItem, display.displayInfo);
                }
                else if (((IMessage)message).GetKey() == EventKey<EventPayload>.Key)
                {
                    EventPayload payload = message as EventPayload;
                    // Tracking is toggled only by these two payload names; any other payload is
                    // ignored.
                    if (payload.Name == Messages2.PauseTracking())
                    {
                        trackingEnabled = false;
                    }
                    else if (payload.Name == Messages2.ResumeTracking())
                    {
                        trackingEnabled = true;
                    }
                }
                else if (((IMessage)message).GetKey() == EventKey<ItemBatchMessage>.Key)
                {
                    ItemBatchMessage batch = message as ItemBatchMessage;
                    // Batches without a MapItem context are dropped; for the rest, the whole
                    // message is forwarded wrapped in a ComponentMessage.
                    MapItem target = batch.context as MapItem;
                    if (null != target)
                    {
                        router.Dispatch(target, new ComponentMessage() { component = message });
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                throw new Exception(string.Format(Messages2.HandleMessageError(), ex, message), ex);
            }
        }

        public override void GetTransform()
        {
            // Until GetSettings has created the loader, nothing is drained, so queued work simply
            // waits.
            if (null == loader)
            {
                return;
            }
            if (0 < pendingLoads.Count)
            {
                // Deferred items are registered with the loader and given a behaviour dispatcher.
                foreach (MapItem item in pendingLoads)
                {
                    loader.RegisterObject(item);
                    RegisterBehaviour(item);
                }
                pendingLoads.Clear();
            }
            if (0 < pendingStyles.Count)
            {
                foreach (StyleApplied styled in pendingStyles)
                {
                    // Style dispatches carry the original value from the StyleApplied message.
                    router.Dispatch(styled.Element, new TargetedEvent(SlotKind.Style, styled.Original));
                }
                pendingStyles.Clear();
            }
            if (0 < pendingRefreshes.Count)
            {
                foreach (MapItem item in pendingRefreshes)
                {
                    // PassiveEvent is dispatched while the item is still registered, so its
                    // dispatcher receives it. The loader then destroys the item's view, and the
                    // router registration is removed last.
                    router.Dispatch(item, new PassiveEvent());
                    loader.UnregisterObject(item);
                    Unregister(item);
                }
                pendingRefreshes.Clear();
            }
        }

        public override void GetSettings()
        {
            // The loader is created before the router, and both exist before the root loop,
            // because RegisterBehaviour dispatches to the router.
            loader = loaderFactory.Invoke(this);
            loader.AddTileLoaded(OnTileLoaded);
            root = ((Context<WorldPresenter>)this).GetModels().Get<TrackedItems>().Root();
            router = routerFactory.Invoke(this);
            // With no tracked root, no items are registered at startup, but the refresh request is
            // still sent.
            if (null != root)
            {
                foreach (MapItem item in Enumerables.Cast<MapItem>(root.Describe()))
                {
                    loader.RegisterObject(item);
                    this.RegisterBehaviour(item);
                }
            }
            ((Context<WorldPresenter>)this).GetCommands().Send(new RefreshRequest());
            NotifyListeners();
        }

        public override void GetContext()
        {
            loader.RemoveTileLoaded(OnTileLoaded);
        }

        /// <summary>
        /// The router receives a Move event with the given value, then a BatchRequest of kind
        /// Insert is sent for the item.
        /// </summary>
        public void MoveObject(MapItem item, ClientConfig position)
        {
            router.Dispatch(item, new TargetedEvent(SlotKind.Move, position));
            ((Context<WorldPresenter>)this).GetCommands().Send(new BatchRequest() { kind = BatchRequest.OperationKind.Insert, nodes = new QuantifiedNode[] { item } });
        }

        private EventDispatcher GetDispatcher<T>() where T : BehaviourNode, new()
        {
            EventDispatcher dispatcher;
            // Created lazily: the node-set instance gets this presenter as context before being
            // wrapped and cached.
            if (!dispatchers.TryGetValue(typeof(T), out dispatcher))
            {
                T node = new T();
                node.SetContext(this);
                dispatcher = new EventDispatcher(node);
                dispatchers.Add(typeof(T), dispatcher);
            }
            return dispatcher;
        }

        private void RegisterQueue(MapItem item, RuleNode<object> queue)
        {
            EventDispatcher dispatcher = new EventDispatcher(queue);
            router.Register(item, dispatcher);
        }

        private void RegisterBehaviour(MapItem item)
        {
            EventDispatcher dispatcher = null;
            // The first matching category wins. Worker and Villager share BasicSkillSet, Warrior
            // and Hunter share ExtendedNodeSet, and Scavenger and Forager share ScavengeNodeSet.
            if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Worker || ((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Villager)
            {
                dispatcher = this.GetDispatcher<BasicSkillSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Warrior || ((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Hunter)
            {
                dispatcher = this.GetDispatcher<ExtendedNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Guard)
            {
                dispatcher = this.GetDispatcher<GuardNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Soldier)
            {
                dispatcher = this.GetDispatcher<CombatNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Scout)
            {
                dispatcher = this.GetDispatcher<RetreatNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Predator)
            {
                dispatcher = this.GetDispatcher<ChaseNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Specialist)
            {
                dispatcher = this.GetDispatcher<ExtendedSkillSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Structure)
            {
                // Structures are split by footprint display name; names matching neither constant
                // fall back to ResourceNodeSet.
                if (((RequirementNode)item.GetFootprint()).DisplayName == Messages2.ShortNodeName())
                {
                    dispatcher = this.GetDispatcher<ShortNodeSet>();
                }
                else if (((RequirementNode)item.GetFootprint()).DisplayName == Messages2.PatrolNodeName())
                {
                    dispatcher = this.GetDispatcher<PatrolNodeSet>();
                }
                else
                {
                    dispatcher = this.GetDispatcher<ResourceNodeSet>();
                }
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Decoration)
            {
                dispatcher = this.GetDispatcher<DefaultNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Animal)
            {
                // Animals whose footprint lists Food-family items get FeedNodeSet ahead of the Id
                // check; one specific Id gets InteractionNodeSet, and all others get
                // ObserveNodeSet.
                if (0 < ((RequirementNode)item.GetFootprint()).GetItemsForFamily(ShortcutKey.Food).Count)
                {
                    dispatcher = this.GetDispatcher<FeedNodeSet>();
                }
                else if (5185u == ((ModelEntity)item.GetFootprint()).Id)
                {
                    dispatcher = this.GetDispatcher<InteractionNodeSet>();
                }
                else
                {
                    dispatcher = this.GetDispatcher<ObserveNodeSet>();
                }
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Plant)
            {
                // Only two plant Ids map to a dispatcher; any other plant keeps a null dispatcher
                // and is never registered with the router.
                if (5314u == ((ModelEntity)item.GetFootprint()).Id)
                {
                    dispatcher = this.GetDispatcher<GatherFoodNodeSet>();
                }
                else if (5349u == ((ModelEntity)item.GetFootprint()).Id)
                {
                    dispatcher = this.GetDispatcher<HarvestNodeSet>();
                }
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Scavenger || ((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Forager)
            {
                dispatcher = this.GetDispatcher<ScavengeNodeSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Hero)
            {
                dispatcher = this.GetDispatcher<StandardSkillSet>();
            }
            else if (((ModelEntity)item.GetFootprint()).Category == ShortcutKey.Prop)
            {
                dispatcher = this.GetDispatcher<EmptySkillSet>();
            }
            else
            {
                // Categories not listed above all get MinimalSkillSet.
                dispatcher = this.GetDispatcher<MinimalSkillSet>();
            }
            // Only the plant branch can leave this null.
            if (null != dispatcher)
            {
                router.Register(item, dispatcher);
            }
        }

        private void Unregister(MapItem item)
        {
            router.Unregister(item);
        }

        private bool IsRegistered(MapItem item)
        {
            return router.IsRegistered(item);
        }

        /// <summary>
        /// Each loaded tile produces a ScreenRequest for the subject and its display, then an
        /// OwnerDisplayHolder wrapping an EntityMessage, whose own handling dispatches that message
        /// to the item's behaviour.
        /// </summary>
        private void OnTileLoaded(object sender, TileViewLoader.TileLoadedEventArgs args)
        {
            ((Dispatcher)((Context<WorldPresenter>)this).GetEvents()).Publish(new ScreenRequest() { Level = args.Subject(), Target = args.Display() });
            ((Dispatcher)((Context<WorldPresenter>)this).GetEvents()).Publish(new OwnerDisplayHolder() { displayInfo = new EntityMessage() { entity = args.Subject() }, owner = args.Subject() });
        }
    }
}
