/*
 * Routes events to per-item dispatchers, moves one placeable map item onto a free grid tile, and
 * builds dialog widgets that load a window, wire its events and fill its components once loaded.
 * ScreenController builds a TileMover from a factory in GetSettings, pushes incoming messages and
 * tile arrivals into a Relay, and shows or hides its widget window through SetActive. TileMover
 * loads the item's asset asynchronously, then runs either an align-to-camera step or a search near
 * the last placement. SceneRequestHandler turns each SceneRequest message into a subscription on
 * the loader and asks the loader to load its view. WidgetBase requests a window, stores it on
 * load, replays any pending active state and then calls NotifyReady, which subclasses override to
 * fill their components before calling the base.
 */
namespace App.Views
{
	using System.Collections.Generic;
	using App.Actions;
	using App.Scenes;
	using App.Threading;
	using Archive;
	using global::Core;
	using Game2;
	using Hud;
	using Logging;
	using Nodes;
	using TutorialSteps;
	using global::Views;
	using Life.Unity;

	/// <summary>
	/// Maps each MapItem to the EventDispatcher that handles its events. Register uses
	/// Dictionary.Add, so registering the same item twice throws ArgumentException.
	/// </summary>
	public sealed class EventRouter {
		public void Register(MapItem o, EventDispatcher p) {
			dispatchers.Add(o, p);
		}

		public void Unregister(MapItem o) {
			dispatchers.Remove(o);
		}

		public bool IsRegistered(MapItem o) {
			return dispatchers.ContainsKey(o);
		}

		/// <summary>
		/// An item with no registered dispatcher is ignored without any message. A null item is
		/// logged first, and the lookup still runs afterwards.
		/// </summary>
		public void Dispatch(MapItem o, Context p) {
			ValidatedActorEvent q;
			if (null == o) {
				q = p as ValidatedActorEvent;
				// The first log argument is a fixed text when p is a ValidatedActorEvent, or p's
				// runtime type otherwise. The second is the actor's ToString when there is an
				// actor, or a fixed fallback text otherwise.
				Log.Error(Text2.Messages2.je(), Text2.Messages2.jF(), new object[]{(((null != (q)))?(((object)Text2.Messages2.jf())):(((object)p.GetType()))), (((null != (q)) && (null != (q.GetActor())))?(((object)q.GetActor().ToString())):(((object)Text2.Messages2.De())))});
			}

			EventDispatcher r;
			if (dispatchers.TryGetValue(o, out r)) {
				r.Dispatch(o, p);
			}
		}

		private readonly IDictionary<MapItem, EventDispatcher> dispatchers = new Dictionary<MapItem, EventDispatcher>();
	}

	public sealed class ScreenController : ViewMediator<ScreenController> {
		public Unit GetName() {
			return node;
		}

		internal void ShowNode(Unit o) {
			node = o;
		}

		/// <summary>
		/// Only the factory is stored. The mover is built later in GetSettings with this controller
		/// as its session.
		/// </summary>
		public ScreenController(System.Func<ISession, TileMover> o, WidgetWindow p, string q, EntityHandlerBase r) {
			moverFactory = o;
			entityHandler = r;
			window = p;
			parentName = q;
		}

		/// <summary>
		/// Subscribes to five event keys. HandleMessage receives messages for these keys.
		/// </summary>
		public override void Activate() {
			((Context<ScreenController>)this).GetRouter().Attach(this, new string[]{EventKey<SceneStateMarkerD>.Id, EventKey<NodeHolder>.Id, EventKey<SceneStateMarkerC>.Id, EventKey<ItemMessage>.Id, EventKey<ItemRefreshed>.Id});
		}

		/// <summary>
		/// Each message is wrapped in a ComponentMessage. Messages that arrive before GetSettings
		/// has created the relay are dropped.
		/// </summary>
		public override void HandleMessage(IMessage o) {
			if (relay != null) {
				relay.Push(new ComponentMessage(){
					component = o
				}
				);
			}
		}

		/// <summary>
		/// The steps run in order. The mover is created and its arrival handler attached, then the
		/// entity handler is bound to this controller before BuildHandler feeds the Forwarder, and
		/// only then are listeners notified.
		/// </summary>
		public override void GetSettings() {
			mover = moverFactory((ISession)this);
			mover.AddTileArrived(this.OnTileArrived);
			entityHandler.SetEntity(this);
			relay = new Relay(new Forwarder(entityHandler.BuildHandler()), this.OnRelayChanged);
			this.NotifyListeners();
		}

		/// <summary>
		/// Only the arrival handler is detached here. The mover and the relay stay in place.
		/// </summary>
		public override void GetContext() {
			mover.RemoveTileArrived(this.OnTileArrived);
		}

		/// <summary>
		/// The flag goes to mover.Stop, which stores it and, on false, clears the saved footprint
		/// and position history. The window is added under parentName on true and detached on
		/// false.
		/// </summary>
		internal void SetActive(bool o) {
			mover.Stop(o);
			if (o) {
				base.GetName().Catalog().AddChildWidget(window, parentName);
			} else {
				base.GetName().Catalog().DetachWidget(window);
			}
		}

		internal void MoveItem(MapItem o) {
			mover.MoveTo(o, true);
		}

		/// <summary>
		/// Moving to null with true clears the mover's current item and removes its loaded body.
		/// </summary>
		internal void GetTag() {
			mover.MoveTo((MapItem)null, true);
		}

		/// <summary>
		/// Raised after each successful load. It forwards the item the mover carried as an
		/// EntityMessage.
		/// </summary>
		private void OnTileArrived(object o, TileMover.TileArrivedEventArgs p) {
			relay.Push(new EntityMessage(){
				entity = p.Node()
			}
			);
		}

		/// <summary>
		/// Whenever the relay changes and holds something, it is released at once.
		/// </summary>
		private void OnRelayChanged(Relay o) {
			if (!o.IsEmpty) {
				o.Release();
			}
		}

		private readonly string parentName;
		private readonly WidgetWindow window;
		private readonly System.Func<ISession, TileMover> moverFactory;
		private readonly EntityHandlerBase entityHandler;
		private TileMover mover;
		private Unit node;
		private Relay relay;
	}
}
namespace Hud {
	using System.Collections.Generic;
	using Algorithms;
	using App.Actions;
	using App.Threading;
	using App.Views;
	using Archive;
	using Common2;
	using Game2;
	using Handlers;
	using Logging;
	using Nodes;
	using Views;
	using Life.Unity.Utility;
	using UnityEngine;

	/// <summary>
	/// Places one MapItem at a time. Whenever MoveTo replaces an item that already had a loaded
	/// body, it saves that item's footprint, tile and heading. The next placement uses this history
	/// to find a spot next to the previous one.
	/// </summary>
	public sealed class TileMover {
		public TileMover(ISession o) {
			session = o;
			presenter = o.GetName();
			// TrackedItems is resolved once. Its Root supplies the neighbours used in every
			// placement check.
			items = ((IEntity)session).GetSettings().Resolve<TrackedItems>();
		}

		public void Stop(bool o) {
			this.SetStopped(o);
			if (!o) {
				footprints.Clear();
				positions.Clear();
			}
		}

		/// <summary>
		/// The step is Align only when there is no placed item and no saved history; otherwise it
		/// is Search. Example: the first call with nothing placed aligns to the camera. A second
		/// call after the first item loaded searches next to the first item's tile.
		/// </summary>
		public void MoveTo(MapItem o, bool p) {
			MoveStep q = MoveStep.Align;
			if ((null != item && null != body)) {
				footprints.Add(item.GetFootprint());
				positions.Add(UnityConversionHelper.CommonToTile(body.GetPosition()));
				headings.Add(body.GetHeading());
				q = MoveStep.Search;
			}else if (0 < footprints.Count){
				q = MoveStep.Search;
			}

			if (null != o) {
				item = o;
				// body is cleared so the previous body is not used before the new load finishes.
				// The chosen step travels to OnLoaded as the callback state.
				body = null;
				TileLoader.Load(new MapItem[]{o}, new Callback<GameObject>(this.OnLoaded), new object[]{q}, presenter.Store());
				return ;
			}

			// A null target only clears the current item, removing its body when p is true. The
			// history is kept.
			this.Clear(p);
		}

		public void AddTileArrived(System.EventHandler<TileArrivedEventArgs> o) {
			arrived = (System.EventHandler<TileArrivedEventArgs>)System.Delegate.Combine(arrived, o);
		}

		public void RemoveTileArrived(System.EventHandler<TileArrivedEventArgs> o) {
			arrived = (System.EventHandler<TileArrivedEventArgs>)System.Delegate.Remove(arrived, o);
		}

		public bool IsStopped() {
			return stopped;
		}

		private void SetStopped(bool o) {
			stopped = o;
		}

		/// <summary>
		/// Only the first loaded entry is used. If its GameObject is null, no step runs and no
		/// arrival event is raised. Otherwise the body is stored in the presenter context under the
		/// item before the step runs.
		/// </summary>
		private void OnLoaded(Dictionary<string, GameObject> o, object[] p) {
			KeyValuePair<string, GameObject> q = Enumerables.First<KeyValuePair<string, GameObject>>(o);
			MoveStep r = (MoveStep)p[0];
			if ((null != q.Value)) {
				body = (object)q.Value.GetComponent(typeof(ButterflyBody)) as ButterflyBody;
				presenter.Context().Store(item, body);
				this.RunStep(r);
				if ((null != arrived)) {
					arrived((object)this, new TileArrivedEventArgs(item));
				}

			}
		}

		/// <summary>
		/// Any value other than Align or Search does nothing.
		/// </summary>
		private void RunStep(MoveStep o) {
			MoveStep p = o;
			switch (p) {
				case MoveStep.Align:
					{
						this.AlignToNearest();
						return ;
					}

				case MoveStep.Search:
					{
						this.SearchFree();
						return ;
					}
			}
		}

		/// <summary>
		/// The camera position is flattened to z = 0, converted to common space and mapped through
		/// the isometric transform. The nearest placeable tile then sets the item's X from Column
		/// and Y from Layer.
		/// </summary>
		private void AlignToNearest() {
			ViewportTransform o = Life.Unity.Application.UnityConfig.IsometricTransform;
			global::UnityEngine.Vector3 p = presenter.Cache().GetCamera().GetPosition();
			p.z = 0f;
			GridCoord q = this.FindNearestTile(o.Transform(UnityConversionHelper.UnityToCommon(p)));
			item.SetX(q.Column);
			item.SetY(q.Layer);
			body.ApplyPosition(UnityConversionHelper.TileToCommon(q));
		}

		/// <summary>
		/// Tries first to continue the line formed by the last two positions, then the four sides
		/// of the last position, and falls back to aligning with the camera.
		/// </summary>
		private void SearchFree() {
			GridCoord o = Enumerables.Last<GridCoord>(positions);
			float p = Enumerables.Last<float>(headings);
			Block q = Enumerables.Last<Block>(footprints);
			uint r = q.LeftExtent;
			uint s = q.RightExtent;
			if (1 < positions.Count) {
				GridCoord t = positions[positions.Count - 2];
				// The history is reset to the last position when the last two positions are
				// further apart than the footprint. The column gap is checked against LeftExtent
				// and the layer gap against RightExtent. Example: LeftExtent 2, positions (0,0)
				// then (5,0): a gap of 5 is more than 2, so the history is reset.
				if ((global::UnityEngine.Mathf.Abs(t.Column - o.Column) > (int)item.GetFootprint().LeftExtent || global::UnityEngine.Mathf.Abs(t.Layer - o.Layer) > (int)item.GetFootprint().RightExtent)) {
					positions.Clear();
					positions.Add(o);
				}else {
					// u and v are the step direction clamped to -1..1, and w lies one footprint
					// beyond o, away from t. Example: t.Column 2, o.Column 4, LeftExtent 2 gives u
					// = -1 and w.Column = 4 + 2 = 6.
					int u = global::UnityEngine.Mathf.Max(-1, global::UnityEngine.Mathf.Min(1, t.Column - o.Column));
					int v = global::UnityEngine.Mathf.Max(-1, global::UnityEngine.Mathf.Min(1, t.Layer - o.Layer));
					GridCoord w = new GridCoord(o.Column - u * (int)item.GetFootprint().LeftExtent, 0, o.Layer - v * (int)item.GetFootprint().RightExtent);
					if (item.CanPlaceAmongNeighbors(this.items.Root(), w.Column, w.Layer)) {
						this.PlaceAt(w, p);
						return ;
					}
				}
			}
			// Four candidates are tried in order: left by the last footprint's LeftExtent, down by
			// the current RightExtent, right by the current LeftExtent, up by the last footprint's
			// RightExtent. Example: o (10,10), r 2, s 3 and current extents 1 and 1 give (8,10),
			// (10,9), (11,10), (10,13).
			long[] x = {o.Column - r, o.Column, o.Column + item.GetFootprint().LeftExtent, o.Column};
			long[] y = {o.Layer, o.Layer - item.GetFootprint().RightExtent, o.Layer, o.Layer + s};
			for (int z = 0; (z < x.Length); z ++) {
				if (item.CanPlaceAmongNeighbors(this.items.Root(), (int)x[z], (int)y[z])) {
					this.PlaceAt(new GridCoord((int)x[z], 0, (int)y[z]), p);
					return ;
				}}

			this.AlignToNearest();
		}

		/// <summary>
		/// Sets the grid coordinates and the body position, then derives the item's level from the
		/// facing index of heading p before turning the body.
		/// </summary>
		private void PlaceAt(GridCoord o, float p) {
			item.SetX(o.Column);
			item.SetY(o.Layer);
			body.ApplyPosition(UnityConversionHelper.TileToCommon(o));
			item.SetLevel(LifeViewMonoBehaviour.TileObjectDisplayObjectBase.ToFacingIndex(p));
			body.ApplyHeading(p);
		}

		/// <summary>
		/// The body is removed only when o is true and a body was loaded. The item is cleared
		/// either way.
		/// </summary>
		private void Clear(bool o) {
			if ((null != item)) {
				if (o && null != body) {
					body.Remove4();
				}

				item = null;
			}

		}

		/// <summary>
		/// Every tile inside every region's inclusive bounds becomes a candidate, with its distance
		/// to the target point, and the candidates are sorted nearest first. The first pass needs
		/// CanPlaceAmongNeighbors and the second only CanPlaceShapeAt. If neither pass matches, the
		/// tile under the target point is returned.
		/// </summary>
		private GridCoord FindNearestTile(ClientConfig o) {
			IEnumerable<MapRegion> p = MapRegion.Load(((Configuration.TrackerBase)presenter).Context());
			GridCoord q = UnityConversionHelper.FloatToTile(o.X, 0f, o.Z);
			List<TileCandidate> r = new List<TileCandidate>();
			foreach (MapRegion s in p) {
				for (int t = (int)s.HasModelType().MinX(); t <= s.HasModelType().MaxX(); t++) {
					for (int u = (int)s.HasModelType().MinY(); u <= s.HasModelType().MaxY(); u++) {
						r.Add(new TileCandidate(){
							Tile = new GridCoord(t, 0, u),
							Distance = (new ClientConfig(t, 0f, u) - o).Magnitude()
						}
						);
					}
				}}

			// List.Sort is not stable, so tiles at equal distance can come out in any order.
			r.Sort(CompareDistance);
			{
				foreach (TileCandidate w in r) {
					if (item.CanPlaceAmongNeighbors(this.items.Root(), w.Tile.Column, w.Tile.Layer)) {
						return w.Tile;
					}}
			}
			{
				foreach (TileCandidate x in r) {
					if (item.CanPlaceShapeAt(this.items.Root(), x.Tile.Column, x.Tile.Layer)) {
						return x.Tile;
					}}
			}

			return q;
		}

		/// <summary>
		/// Orders candidates by ascending distance and returns 0 for equal distances.
		/// </summary>
		private static int CompareDistance(TileCandidate o, TileCandidate p) {
			if ((o.Distance < p.Distance)) {
				return -1;
			}if ((o.Distance > p.Distance)) {
				return 1;
			}return 0;
		}

		public class TileArrivedEventArgs : System.EventArgs {
			public TileArrivedEventArgs(QuantifiedNode o) {
				this.SetNode(o);
			}

			public QuantifiedNode Node() {
				return node;
			}

			private void SetNode(QuantifiedNode o) {
				node = o;
			}

			private QuantifiedNode node;
		}

		private struct TileCandidate {
			public GridCoord Tile;
			public float Distance;
		}

		private enum MoveStep {
			Align,
			Search
		}

		private readonly TrackedItems items;
		private readonly ContactPresenter presenter;
		private readonly ISession session;
		private System.EventHandler<TileArrivedEventArgs> arrived;
		private MapItem item;
		private ButterflyBody body;
		private bool stopped;
		/// <summary>
		/// footprints, positions and headings are appended together in MoveTo. Stop(false) clears
		/// only footprints and positions, and SearchFree reads the last entry of each list.
		/// </summary>
		private readonly List<Block> footprints = new List<Block>();
		private readonly List<GridCoord> positions = new List<GridCoord>();
		private readonly List<float> headings = new List<float>();
	}

	/// <summary>
	/// Message that carries a loader, a payload and arguments. The fields are set only through the
	/// constructor.
	/// </summary>
	public class SceneRequest : DataModel<SceneRequest> {
		public SceneLoader Target() {
			return target;
		}

		private void SetTarget(SceneLoader o) {
			target = o;
		}

		public object Payload() {
			return payload;
		}

		private void SetPayload(object o) {
			payload = o;
		}

		public object[] Arguments() {
			return arguments;
		}

		private void SetArguments(object[] o) {
			arguments = o;
		}

		public SceneRequest(SceneLoader o, object p, object[] q) {
			this.SetTarget(o);
			this.SetPayload(p);
			this.SetArguments(q);
		}

		private SceneLoader target;
		private object payload;
		private object[] arguments;
	}

	/// <summary>
	/// Turns each SceneRequest into a subscription. The loader's trigger events go to the abstract
	/// OnEvent until Unregister removes them.
	/// </summary>
	public abstract class SceneRequestHandler : ViewMediator<SceneRequestHandler> {
		public sealed class HandlerEntry {
			public object State;
			public object[] args;
		}

		public SceneRequestHandler(string o) {
			Name = o;
		}

		public sealed override void Activate() {
			((Context<SceneRequestHandler>)this).GetRouter().Attach(this, new string[]{EventKey<SceneRequest>.Id});
		}

		/// <summary>
		/// Messages with any other key are ignored.
		/// </summary>
		public sealed override void HandleMessage(IMessage o) {
			if ((((IMessage)o).GetKey() == EventKey<SceneRequest>.Id)) {
				SceneRequest p = (((object)o as SceneRequest));
				this.Register(p.Target(), p.Payload(), p.Arguments());
			}
		}

		/// <summary>
		/// Uses Dictionary.Add, so a second request for the same loader throws before any handler
		/// is attached. o.View() calls SceneLoader's own View, which starts loading the window.
		/// </summary>
		protected virtual void Register(SceneLoader o, object p, params object[] arguments) {
			subscriptions.Add(o, new HandlerEntry(){
				State = p,
				args = arguments
			}
			);
			o.AddItemsChangedHandler(this.OnEvent);
			o.View();
		}

		/// <summary>
		/// Acts only on widgets with a subscription. It removes the entry, detaches OnEvent and
		/// disposes the widget.
		/// </summary>
		protected virtual void Unregister(WidgetBase o) {
			if ((null != o) && (subscriptions.ContainsKey(o))) {
				subscriptions.Remove(o);
				o.RemoveItemsChangedHandler(this.OnEvent);
				o.Dispose();
			}
		}

		protected abstract void OnEvent(object p0, PayloadEventArgs p1);

		public readonly string Name;
		/// <summary>
		/// Keyed by the widget. Each entry keeps the request's payload and arguments.
		/// </summary>
		protected System.Collections.Generic.Dictionary<WidgetBase, HandlerEntry> subscriptions = new System.Collections.Generic.Dictionary<WidgetBase, HandlerEntry>();
	}
}
namespace App.Actions {
	using System;
	using App.Core;
	using App.Scenes;
	using App.Views;
	using global::Core;
	using Game2;
	using Hud;
	using UnityEngine;

	/// <summary>
	/// Keeps two delegate chains. readyHandlers is raised by NotifyReady once the window is loaded,
	/// and triggerHandlers is raised by RaiseTrigger for window trigger events and Back.
	/// </summary>
	public abstract class WidgetBase : WidgetHost, System.IDisposable, IPlayfieldListener {
		/// <summary>
		/// Adds to the ready chain, which is invoked with this widget from NotifyReady.
		/// </summary>
		public void AddTriggerHandler(System.Action<WidgetBase> o) {
			readyHandlers = (System.Action<WidgetBase>)System.Delegate.Combine(readyHandlers, o);
		}

		public void RemoveTriggerHandler(System.Action<WidgetBase> o) {
			readyHandlers = (System.Action<WidgetBase>)System.Delegate.Remove(readyHandlers, o);
		}

		/// <summary>
		/// Adds to the trigger chain, which RaiseTrigger invokes.
		/// </summary>
		public void AddItemsChangedHandler(System.EventHandler<PayloadEventArgs> o) {
			triggerHandlers = (System.EventHandler<PayloadEventArgs>)System.Delegate.Combine(triggerHandlers, o);
		}

		public void RemoveItemsChangedHandler(System.EventHandler<PayloadEventArgs> o) {
			triggerHandlers = (System.EventHandler<PayloadEventArgs>)System.Delegate.Remove(triggerHandlers, o);
		}

		public WidgetBase(ContactPresenter o) {
			scope = o;
		}

		/// <summary>
		/// Any earlier request handle is released before a new one is requested. OnViewLoaded is
		/// the completion callback.
		/// </summary>
		protected void LoadView(string o) {
			if ((null != subscription)) {
				subscription.Release();
			}

			subscription = this.Root().RequestWidget(o, this.OnViewLoaded);
		}

		/// <summary>
		/// When parameters were set, they go to the window's IDialogueLifecycle before the ready
		/// handlers run.
		/// </summary>
		protected virtual void NotifyReady() {
			if ((null != parameters)) {
				IDialogueLifecycle o = ((object)this.View().FindComponent<IDialogueLifecycle>(false) as IDialogueLifecycle);
				o.Configure(parameters);
			}

			if ((null != readyHandlers)) {
				readyHandlers(this);
			}
		}

		/// <summary>
		/// Unhooks OnEvent, resets the window and clears it, then releases the request handle only
		/// while it is active. A second call finds both null and does nothing.
		/// </summary>
		public virtual void Dispose() {
			if (null != View()) {
				this.View().WindowComponent().OnTriggerEvent -= new System.EventHandler<PayloadEventArgs>(this.OnEvent);
				this.View().Reset();
				this.SetView(null);
			}

			if ((null != subscription) && (subscription.IsActive())) {
				subscription.Release();
				subscription = null;
			}

		}

		public void SetParameters(PropertyBag o) {
			parameters = o;
		}

		/// <summary>
		/// Merges o into the existing parameters, or adopts o when there are none.
		/// </summary>
		public void ApplyParameters(PropertyBag o) {
			if ((null != parameters)) {
				parameters.MergeFrom(new PropertyBag[]{o});
			}else {
				this.SetParameters(o);
			}

		}

		/// <summary>
		/// The requested state is recorded even without a view, so OnViewLoaded can replay it
		/// later. With a view, activating also refreshes the components.
		/// </summary>
		public void SetActive2(bool o) {
			pendingActive = (bool?)o;
			if ((null != View())) {
				this.View().SetAttached(o);
				this.View().SetEnabled(o);
				if (o) {
					this.RefreshComponents();
				}
			}

		}

		/// <summary>
		/// Every DialogueBase initializes its children before any RefreshableBase found recursively
		/// is refreshed.
		/// </summary>
		public virtual void RefreshComponents() {
			if (null != View() && null != ((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)View()).WindowComponent()) {
				foreach (LifeViewMonoBehaviour.DialogueBase o in Life.Unity.Utility.UnityComponentHelper.FindComponents<LifeViewMonoBehaviour.DialogueBase>(((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)this.View()).WindowComponent(), true)) {
					o.InitializeChildren();
				}
				foreach (LifeViewMonoBehaviour.RefreshableBase p in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.RefreshableBase>(((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)this.View()).WindowComponent(), true)) {
					p.Refresh();
				}
			}
		}

		/// <summary>
		/// Marks the input handled only on Escape key-up when HandleBack returns true.
		/// </summary>
		protected virtual void OnEscapeKey(object o, WidgetWindow.WindowInputEventArgs p) {
			if ((Input.GetKeyUp(KeyCode.Escape) && this.HandleBack())) {
				p.MarkHandled();
			}
		}

		protected virtual void OnEvent(object o, PayloadEventArgs p) {
			this.RaiseTrigger(this, p);
		}

		/// <summary>
		/// Raises Back unless the window blocks back events, and returns true only when it blocks
		/// them. Example: BlockBackEvent false raises Back and returns false, so Escape is left
		/// unhandled.
		/// </summary>
		protected virtual bool HandleBack() {
			if ((null != this.View()) && !((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)this.View()).WindowComponent().BlockBackEvent) {
				this.RaiseTrigger(this, new PayloadEventArgs(ButtonAction.Back));
			}

			return ((null != View()) && ((Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>)View()).WindowComponent().BlockBackEvent);
		}

		protected internal WidgetWindow View() {
			return view;
		}

		protected void SetView(WidgetWindow o) {
			view = o;
		}

		protected WidgetManager Root() {
			return scope.Catalog();
		}

		/// <summary>
		/// Returns whether any trigger handler was subscribed.
		/// </summary>
		protected bool RaiseTrigger(object o, PayloadEventArgs p) {
			if ((null != triggerHandlers)) {
				triggerHandlers(o, p);
				return true;
			}return false;
		}

		/// <summary>
		/// Runs in order. It stores the view, initializes it with the scope, hooks triggers and
		/// escape input, replays the pending active state, and only then calls NotifyReady, so
		/// overrides find the view already set up.
		/// </summary>
		private void OnViewLoaded(WidgetWindow o) {
			this.SetView(o);
			this.View().WindowComponent().Init(this.scope);
			this.View().WindowComponent().OnTriggerEvent += this.OnEvent;
			this.View().StateChanged(this.OnEscapeKey);
			if (this.pendingActive.HasValue)
			{
				this.SetActive2(pendingActive.Value);
			}
			this.NotifyReady();
		}

		protected IPoolable subscription;

		protected readonly ContactPresenter scope;

		private System.Action<WidgetBase> readyHandlers;
		private System.EventHandler<PayloadEventArgs> triggerHandlers;
		/// <summary>
		/// Null until SetActive2 is first called. It is protected so SceneLoader can replay it
		/// after the window finishes loading.
		/// </summary>
		protected bool? pendingActive;
		private WidgetWindow view;
		private PropertyBag parameters;
	}
}
namespace Nodes {
	using App.Actions;

	/// <summary>
	/// Hides WidgetBase.View with a loader that requests the window named by a fixed prefix plus
	/// sceneName. Calls through a WidgetBase reference still reach the accessor that returns the
	/// window.
	/// </summary>
	public abstract class SceneLoader : WidgetBase {
		public SceneLoader(ContactPresenter o, string p) : base(o) {
			sceneName = p;
		}

		public new void View() {
			this.LoadView(Text2.Messages2.IS() + sceneName);
		}

		/// <summary>
		/// After the base work, the window stays attached but disabled until it reports load
		/// complete.
		/// </summary>
		protected override void NotifyReady() {
			base.NotifyReady();
			base.View().SetEnabled(false);
			base.View().SetAttached(true);
			base.View().WindowComponent().OnLoadComplete += this.OnWindowLoaded;
			base.View().WindowComponent().AssignFacade(scope);
		}

		/// <summary>
		/// Unsubscribes itself, then applies the pending state or, when none was requested,
		/// activates the widget.
		/// </summary>
		private void OnWindowLoaded(object o, System.EventArgs p) {
			base.View().WindowComponent().OnLoadComplete -= this.OnWindowLoaded;
			if (this.pendingActive.HasValue) {
				this.SetActive2(pendingActive.Value);
				return ;
			}

			this.SetActive2(true);
		}

		protected string sceneName;
	}
}
namespace AnimationData {
	using System.Collections.Generic;
	using Algorithms;
	using App.Actions;
	using Commands;
	using Configuration;
	using Core;
	using Game2;
	using Handlers;
	using Hud;
	using Models;
	using Nodes;
	using Sessions;

	/// <summary>
	/// Dialog that sets an optional title and forwards trigger events and back presses to an
	/// optional callback.
	/// </summary>
	public class ActionWidget : SceneLoader {
		/// <summary>
		/// Parameters are applied only when s is not null.
		/// </summary>
		public ActionWidget(object o, ContactPresenter p, string q, string r = null, PropertyBag s = null, System.Action<object, PayloadEventArgs> t = null) : base(p, q) {
			dialogueName = r;
			callback = t;
			if ((null != s)) {
				this.ApplyParameters(s);
			}
		}

		/// <summary>
		/// The title is set before base.NotifyReady, so ready handlers see it. A missing title
		/// component is skipped.
		/// </summary>
		protected override void NotifyReady() {
			if ((false == string.IsNullOrEmpty(dialogueName))) {
				IDialogueTitle o = ((object)((WidgetBase)this).View().FindComponent<IDialogueTitle>(false) as IDialogueTitle);
				if ((null != o)) {
					o.SetTitle(dialogueName);
				}

			}

			base.NotifyReady();
		}

		/// <summary>
		/// The callback runs before the base raises the trigger chain.
		/// </summary>
		protected override void OnEvent(object o, PayloadEventArgs p) {
			if ((null != callback)) {
				callback(o, p);
			}

			base.OnEvent(o, p);
		}

		/// <summary>
		/// The callback gets Cancel with a null sender, and then the base may still raise Back.
		/// </summary>
		protected override bool HandleBack() {
			if ((null != callback)) {
				callback(null, new PayloadEventArgs(ButtonAction.Cancel));
			}

			return base.HandleBack();
		}

		protected readonly string dialogueName;
		private System.Action<object, PayloadEventArgs> callback;
	}

	public sealed class ItemListWidget : ActionWidget {
		public ItemListWidget(object o, ContactPresenter p, string q, string r, Unit s, System.Action<object, PayloadEventArgs> t = null) : base(o, p, q, r, null, t) {
			unit = s;
		}

		protected override void NotifyReady() {
			// Keeps only the unit's overspent cost summaries and passes them as a read-only list
			// to the deficiency prompt.
			System.Collections.ObjectModel.ReadOnlyCollection<CostedNode.CostSummary> o = Enumerables.ToList<CostedNode.CostSummary>(Enumerables.Where<CostedNode.CostSummary>(unit.bindings, IsOverspent)).AsReadOnly();
			IChargeDeficiencyPrompt p = ((object)((WidgetBase)this).View().FindComponent<IChargeDeficiencyPrompt>(false) as IChargeDeficiencyPrompt);
			p.SetEntries(o);
			base.NotifyReady();
		}

		private static bool IsOverspent(CostedNode.CostSummary o) {
			return o.IsOverspent();
		}

		private readonly Unit unit;
	}

	public sealed class ResolveDialogWidget : SceneLoader {
		public ResolveDialogWidget(object o, ContactPresenter p, Logging.Command q, string r, string s, RequirementNode t) : base(p, r) {
			command = q;
			requirement = t;
			title = s;
		}

		/// <summary>
		/// Chooses what to show in three cases. If q is true, the requirement goes to the resource
		/// holder, along with its first entry that has a display name when there is one. Otherwise,
		/// if owned components were found, they are resolved through the command and shown later in
		/// OnUnitsResolved. Otherwise only the requirement is shown.
		/// </summary>
		protected override void NotifyReady() {
			((WidgetBase)this).View().SetEnabled(false);
			((WidgetBase)this).View().SetAttached(true);
			List<Component2> o = new List<Component2>();
			ValueRange p = ((((object)requirement) as ValueRange));
			// q is true only when the requirement is a ValueRange whose entries contain the entry
			// found in Section5 by a fixed id.
			bool q = null != p && p.Entries().Contains(((TrackerBase)scope).Store().Section5().Find(9117u));
			// Collects, for each matching scene node, the first Component2 whose owner is that
			// node.
			foreach (SceneNode r in Enumerables.Where<SceneNode>(((TrackerBase)scope).Store().Section22().GetItem(), this.IsOwnedTarget))
			{
				Component2 s = Enumerables.FirstOrDefault<Component2>(((EntityRegistry<Component2>)((TrackerBase)scope).Store().Section12()).GetItem(), c => (ModelEntity)c.GetOwner() == (ModelEntity)r);
				if (null != s)
				{
					o.Add(s);
				}
			}

			if (q) {
				LinkedNode u = Enumerables.FirstOrDefault<LinkedNode>(p.Entries(), HasDisplayName);
				if ((null != u))
				{
					System.Collections.Generic.Dictionary<string, object> v = new System.Collections.Generic.Dictionary<string, object>(){{ Text2.Messages2.aEG(), requirement }, { Text2.Messages2.aEi(), u }};
					IResourceHolder w = ((object)((WidgetBase)this).View().FindComponent<IResourceHolder>(false) as IResourceHolder);
					w.SetResources(v);
				} else {
					System.Collections.Generic.Dictionary<string, object> y = new System.Collections.Generic.Dictionary<string, object>(){{ Text2.Messages2.aEG(), requirement }};
					IResourceHolder z = ((object)((WidgetBase)this).View().FindComponent<IResourceHolder>(false) as IResourceHolder);
					z.SetResources(y);
				}
			}else if (0 < o.Count){
				Logging.Command aa = command;
				BatchItemRequest ab = new BatchItemRequest();
				ab.Items = o;
				ab.Callback = OnUnitsResolved;
				aa.Execute(ab);
			} else {
				System.Collections.Generic.Dictionary<string, object> ac = new System.Collections.Generic.Dictionary<string, object>(){{ Text2.Messages2.aEG(), requirement }};
				IResourceHolder ad = ((object)((WidgetBase)this).View().FindComponent<IResourceHolder>(false) as IResourceHolder);
				ad.SetResources(ac);
			}

			base.NotifyReady();
		}

		private bool IsLinkedToRequirement(MappedEntry o) {
			return ((ModelEntity)requirement == (ModelEntity)o.GetParent());
		}

		/// <summary>
		/// A node matches when it has level 1 or the Structure category, and its owner has a mapped
		/// entry whose parent is the requirement.
		/// </summary>
		private bool IsOwnedTarget(SceneNode o) {
			return (1 == o.Level || ShortcutKey.Structure == ((ModelEntity)o).Category) && Enumerables.Any<MappedEntry>((IEnumerable<MappedEntry>)o.GetOwner(), IsLinkedToRequirement);
		}

		private static bool HasDisplayName(LinkedNode o) {
			return !string.IsNullOrEmpty(((RequirementNode)o).DisplayName);
		}

		/// <summary>
		/// Runs when the batch request completes. Only assigned units are passed along with the
		/// requirement.
		/// </summary>
		private void OnUnitsResolved(System.Collections.Generic.ICollection<Unit> o) {
			System.Collections.Generic.IEnumerable<Unit> p = Enumerables.Where<Unit>((System.Collections.Generic.IEnumerable<Unit>)o, IsAssigned);
			System.Collections.Generic.Dictionary<string, object> q = new System.Collections.Generic.Dictionary<string, object>(){{ Text2.Messages2.aEG(), requirement }, { Text2.Messages2.aEK(), p }};
			IResourceHolder r = ((object)((WidgetBase)this).View().FindComponent<IResourceHolder>(false) as IResourceHolder);
			r.SetResources(q);
		}

		/// <summary>
		/// A unit counts as assigned when its parent is not EffectTable.None.
		/// </summary>
		private static bool IsAssigned(Unit o) {
			return o.GetParent() != global::Archive.EffectTable.None;
		}

		private readonly Logging.Command command;
		private readonly RequirementNode requirement;
		private readonly string title;
	}

	public sealed class InfoWidget : SceneLoader {
		public InfoWidget(object o, ContactPresenter p, string q, string r, RequirementNode s) : base(p, q) {
			requirement = s;
			title = r;
		}

		/// <summary>
		/// Passes the requirement as a one-element array and sets the title before the base
		/// readiness steps.
		/// </summary>
		protected override void NotifyReady() {
			IPromptDefinition o = ((object)((WidgetBase)this).View().FindComponent<IPromptDefinition>(false) as IPromptDefinition);
			o.SetRequirements(new RequirementNode[]{requirement});
			IDialogueTitle p = ((object)((WidgetBase)this).View().FindComponent<IDialogueTitle>(false) as IDialogueTitle);
			p.SetTitle(title);
			base.NotifyReady();
		}

		private readonly RequirementNode requirement;
		private readonly string title;
	}

	public sealed class EntityWidget : ActionWidget {
		/// <summary>
		/// Throws ArgumentException unless the unit's bonus has the Consumable category. The check
		/// runs after the base constructor.
		/// </summary>
		public EntityWidget(object o, ContactPresenter p, string q, string r, MapItem s, Unit t, System.Action<object, PayloadEventArgs> u) : base(o, p, q, r, null, u) {
			if ((((ModelEntity)t.GetBonus()).Category != ShortcutKey.Consumable)) {
				throw new System.ArgumentException(Text2.Messages2.io());
			}

			item = s;
			unit = t;
			title = r;
		}

		protected override void NotifyReady() {
			IDialoguePrompt o = ((object)((WidgetBase)this).View().FindComponent<IDialoguePrompt>(false) as IDialoguePrompt);
			// The prompt's subject is the unit together with the map item.
			o.SetSubject(unit, item);
			IDialogueTitle p = ((object)((WidgetBase)this).View().FindComponent<IDialogueTitle>(false) as IDialogueTitle);
			p.SetTitle(title);
			base.NotifyReady();
		}

		private readonly MapItem item;
		private readonly Unit unit;
		private readonly string title;
	}

	public sealed class DataWidget : ActionWidget {
		/// <summary>
		/// t is the scene name and u the dialog title. q, r and s are localized and stored under
		/// fixed keys as parameters, which replace any earlier ones. NotifyReady later passes them
		/// to the window's IDialogueLifecycle.
		/// </summary>
		public DataWidget(object o, ContactPresenter p, string q, string r, string s, string t, string u) : base(o, p, t, u, null, null) {
			PropertyBag v;
			PropertyBag w = new PropertyBag(new PropertyBag[0]);
			w.Put(Text2.Messages2.ht(), ((TrackerBase)p).Cache().Localize(q));
			w.Put(Text2.Messages2.hu(), ((TrackerBase)p).Cache().Localize(r));
			w.Put(Text2.Messages2.aee(), ((TrackerBase)p).Cache().Localize(s));
			v = w;
			this.SetParameters(v);
		}
	}

	public sealed class PageWidget : SceneLoader {
		public PageWidget(object o, ContactPresenter p, string q, string r, Unit s) : base(p, q) {
			unit = s;
			title = r;
		}

		protected override void NotifyReady() {
			IDialoguePrompt o = ((object)((WidgetBase)this).View().FindComponent<IDialoguePrompt>(false) as IDialoguePrompt);
			// The subject is the unit with no map item.
			o.SetSubject(unit, null);
			IDialogueTitle p = ((object)((WidgetBase)this).View().FindComponent<IDialogueTitle>(false) as IDialogueTitle);
			p.SetTitle(title);
			base.NotifyReady();
		}

		private readonly Unit unit;
		private readonly string title;
	}
}
