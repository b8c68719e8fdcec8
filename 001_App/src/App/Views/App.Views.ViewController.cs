/*
 * Drives scene views from application messages and per-entity timers. ViewController builds a
 * TimedEntityRegistry in GetSettings, ticks it through the CallbackScheduler, and turns its
 * activation, deactivation, countdown and expiry events into events pushed into relays: one main
 * relay built from the target node, plus one relay per active entity. ViewMessageHandler forwards
 * spawn and screen requests to PrefabViewManager. PrefabViewManager loads prefabs once per path,
 * pools their instances, and places them either at a fixed position or relative to a node's
 * presented view. For both mediators, GetSettings must run before GetContext, because GetContext
 * undoes the scheduling and subscriptions GetSettings made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Views
{
	/// <summary>
	/// Mediator that owns the registry and the relays. Between GetSettings and GetContext, every
	/// message it receives is forwarded into the main relay and into each open per-entity relay.
	/// </summary>
	public sealed class ViewController : Nodes.ViewMediator<ViewController>
	{
		public int ViewIndex;
		/// <summary>
		/// Per-entity relays, keyed by the node that the activating record's GetEntity returns.
		/// There is one entry per active entity.
		/// </summary>
		private readonly Dictionary<Handlers.QuantifiedNode, App.Scenes.Relay> relays = new Dictionary<Handlers.QuantifiedNode, App.Scenes.Relay>();
		/// <summary>
		/// Factory that builds the behaviour whose Evaluate result feeds a new per-entity relay
		/// when an entity is activated.
		/// </summary>
		private readonly Func<ViewController, Game2.MoveCommand, Game2.BehaviourContext> createBehaviourContext;
		private readonly Func<global::Views.ISession, TimedEntityRegistry> createRegistry;
		private readonly Game2.TargetNodeBase targetNode;
		private readonly Sessions.CallbackScheduler scheduler;
		/// <summary>
		/// Null before GetSettings and after GetContext. HandleMessage uses that null to drop
		/// messages while the controller is not set up.
		/// </summary>
		private App.Scenes.Relay mainRelay;
		/// <summary>
		/// Created in GetSettings through createRegistry and cleared in GetContext. The internal
		/// entity methods below dereference it directly, so they must only be called between those
		/// two calls.
		/// </summary>
		private TimedEntityRegistry registry;

		public ViewController(Func<global::Views.ISession, TimedEntityRegistry> createRegistry, Sessions.CallbackScheduler scheduler, Game2.TargetNodeBase targetNode, Func<ViewController, Game2.MoveCommand, Game2.BehaviourContext> createBehaviourContext)
		{
			this.createRegistry = createRegistry;
			this.scheduler = scheduler;
			this.createBehaviourContext = createBehaviourContext;
			this.targetNode = targetNode;
		}

		public override void Activate()
		{
			((App.Actions.Context<ViewController>)this).B().Attach((App.Threading.IEntity)this, new string[]
			{
				App.Actions.EventKey<Configuration.Refreshed>.BCc,
				App.Actions.EventKey<Configuration.TypesAdded>.BCc,
				App.Actions.EventKey<Archive.BatchMessage>.BCc,
				App.Actions.EventKey<Archive.ItemBatchMessage>.BCc,
				App.Actions.EventKey<Archive.ItemWithTagMessage>.BCc,
				App.Actions.EventKey<Archive.ItemMessage>.BCc,
				App.Actions.EventKey<ViewReadyMessage>.BCc,
				App.Actions.EventKey<Hud.EventPayload>.BCc
			});
		}

		/// <summary>
		/// Each incoming message is wrapped once. The same wrapper instance goes to the main relay
		/// first and then to every open per-entity relay.
		/// </summary>
		public override void HandleMessage(App.Threading.IMessage message)
		{
			if (mainRelay != null)
			{
				TutorialSteps.ComponentMessage wrapped = new TutorialSteps.ComponentMessage();
				wrapped.component = message;
				mainRelay.Push(wrapped);
				this.BroadcastToRelays(wrapped);
			}
		}

		/// <summary>
		/// Order matters here. The tick and the four registry subscriptions are in place before the
		/// main relay exists. The relay is then seeded with a CompleteEvent, and only after that
		/// are listeners notified.
		/// </summary>
		public override void GetSettings()
		{
			// The factory receives this controller as the session argument.
			registry = createRegistry(this);
			scheduler.Schedule(new Sessions.CallbackScheduler.TickHandler(registry.AdvanceTime));
			registry.AddEntityActivated(new EventHandler<TimedEntityRegistry.RecordEventArgs>(this.OnEntityActivated));
			registry.AddEntityDeactivated(new EventHandler<TimedEntityRegistry.RecordEventArgs>(this.OnEntityDeactivated));
			registry.AddCountdownFinished(new EventHandler<EventArgs>(this.OnCountdownFinished));
			registry.AddEntityExpired(new EventHandler<TimedEntityRegistry.ExpiredEventArgs>(this.OnEntityExpired));
			targetNode.SetSubject(this);
			mainRelay = new App.Scenes.Relay(new App.Scenes.Forwarder(targetNode.BuildChildren()), new App.Scenes.Relay.ChangeHandler(this.OnRelayChanged));
			mainRelay.Push(new Sessions.CompleteEvent());
			this.NotifyListeners();
		}

		/// <summary>
		/// Reverses GetSettings. It dereferences registry without a check, so calling it before
		/// GetSettings throws. New delegate instances still remove the earlier registry
		/// subscriptions, because delegates with the same target and method compare equal.
		/// </summary>
		public override void GetContext()
		{
			scheduler.Unschedule(new Sessions.CallbackScheduler.TickHandler(registry.AdvanceTime));
			registry.RemoveEntityActivated(new EventHandler<TimedEntityRegistry.RecordEventArgs>(this.OnEntityActivated));
			registry.RemoveEntityDeactivated(new EventHandler<TimedEntityRegistry.RecordEventArgs>(this.OnEntityDeactivated));
			registry.RemoveCountdownFinished(new EventHandler<EventArgs>(this.OnCountdownFinished));
			registry.RemoveEntityExpired(new EventHandler<TimedEntityRegistry.ExpiredEventArgs>(this.OnEntityExpired));
			registry = null;
			if (mainRelay != null)
			{
				mainRelay.Dispose();
			}
			mainRelay = null;
			// Every per-entity relay is disposed before the map is cleared, so no relay outlives
			// the controller's context.
			foreach (KeyValuePair<Handlers.QuantifiedNode, App.Scenes.Relay> current in this.relays)
			{
				current.Value.Dispose();
			}
			this.relays.Clear();
		}

		/// <summary>
		/// Change callback shared by the main relay and all per-entity relays. A relay that still
		/// holds content after a change is released.
		/// </summary>
		private void OnRelayChanged(App.Scenes.Relay relay)
		{
			if (!relay.IsEmpty)
			{
				relay.Release();
			}
		}

		/// <summary>
		/// Creates the per-entity relay from the behaviour built for this record, then starts it
		/// with a MoveOrderEvent. Dictionary.Add throws if the same entity node is activated twice
		/// without a deactivation in between.
		/// </summary>
		private void OnEntityActivated(object sender, TimedEntityRegistry.RecordEventArgs e)
		{
			Game2.BehaviourContext context = this.createBehaviourContext(this, e.Record);
			App.Scenes.Relay relay = new App.Scenes.Relay(new App.Scenes.Forwarder(context.Evaluate()), new App.Scenes.Relay.ChangeHandler(this.OnRelayChanged));
			this.relays.Add(e.Record.GetEntity(), relay);
			relay.Push(new TutorialSteps.MoveOrderEvent(e.Record));
		}

		/// <summary>
		/// Disposes and forgets the entity's relay. An entity with no relay is ignored.
		/// </summary>
		private void OnEntityDeactivated(object sender, TimedEntityRegistry.RecordEventArgs e)
		{
			if (this.relays.ContainsKey(e.Record.GetEntity()))
			{
				this.relays[e.Record.GetEntity()].Dispose();
				this.relays.Remove(e.Record.GetEntity());
			}
		}

		/// <summary>
		/// Only the main relay learns that the registry countdown has crossed zero.
		/// </summary>
		private void OnCountdownFinished(object sender, EventArgs e)
		{
			this.mainRelay.Push(new TutorialSteps.IdleEvent());
		}

		/// <summary>
		/// Expiry is broadcast to every open per-entity relay, not only the relay of the expired
		/// entity, and not to the main relay.
		/// </summary>
		private void OnEntityExpired(object sender, TimedEntityRegistry.ExpiredEventArgs e)
		{
			TutorialSteps.MoveEvent moveEvent = new TutorialSteps.MoveEvent(e.Record);
			this.BroadcastToRelays(moveEvent);
		}

		internal void AddEntity(Nodes.ProducerEffect entity)
		{
			this.registry.TrackEntity(entity);
		}

		internal void RemoveEntity(Nodes.ProducerEffect entity)
		{
			this.registry.UntrackEntity(entity);
		}

		/// <summary>
		/// Passes the tracked entities and an owner-id predicate to Enumerables.B and returns its
		/// int result.
		/// </summary>
		internal int FindEntityIndex(Models.LinkBinding owner)
		{
			ViewController.OwnerFilter filter = new ViewController.OwnerFilter();
			filter.owner = owner;
			return Algorithms.Enumerables.B<Nodes.ProducerEffect>(this.registry.GetTrackedEntities(), new Func<Nodes.ProducerEffect, bool>(filter.MatchesOwner));
		}

		internal void SetTimerDuration(float duration)
		{
			this.registry.SetTimeRemaining(duration);
		}

		internal void ActivateEntity(Nodes.ProducerEffect entity)
		{
			this.registry.ActivateEntity(entity);
		}

		internal void DeactivateEntity(Nodes.ProducerEffect entity)
		{
			this.registry.DeactivateEntity(entity);
		}

		internal void UpdateEntityAttribute(Nodes.ProducerEffect entity, Nodes.Unit unit, float value)
		{
			this.registry.UpdateEntityAttribute(entity, unit, value);
		}

		/// <summary>
		/// Returns the registry's own dictionary, not a copy, so any change a caller makes alters
		/// the registry's state.
		/// </summary>
		internal Dictionary<Nodes.ProducerEffect, Game2.MoveCommand> GetName()
		{
			return this.registry.GetEntityRecords();
		}

		/// <summary>
		/// Relays that are not open are skipped rather than removed.
		/// </summary>
		private void BroadcastToRelays(object message)
		{
			List<App.Scenes.Relay> list = Algorithms.Enumerables.i<App.Scenes.Relay>(this.relays.Values);
			foreach (App.Scenes.Relay current in list)
			{
				if (current.IsOpen)
				{
					current.Push(message);
				}
			}
		}

		/// <summary>
		/// Holds the owner for the predicate used by FindEntityIndex. The predicate compares Id
		/// values after casting both sides to ModelEntity, so a kind or owner that is not a
		/// ModelEntity throws InvalidCastException.
		/// </summary>
		private sealed class OwnerFilter
		{
			public Models.LinkBinding owner;

			public bool MatchesOwner(Nodes.ProducerEffect entity)
			{
				return ((global::Core.ModelEntity)entity.GetKind()).Id == ((global::Core.ModelEntity)this.owner).Id;
			}
		}
	}

	/// <summary>
	/// Tracks entities and the move command of each active one, and counts down a global timer.
	/// AdvanceTime is the only path that decrements speeds and the timer. The raise sites invoke
	/// the delegate fields directly, so each event needs a handler attached before it fires.
	/// </summary>
	public class TimedEntityRegistry
	{
		private EventHandler<EventArgs> countdownFinished;

		private EventHandler<TimedEntityRegistry.RecordEventArgs> entityActivated;

		private EventHandler<TimedEntityRegistry.RecordEventArgs> entityDeactivated;

		private EventHandler<TimedEntityRegistry.ExpiredEventArgs> entityExpired;

		public void AddCountdownFinished(EventHandler<EventArgs> handler)
		{
			countdownFinished += handler;
		}

		public void RemoveCountdownFinished(EventHandler<EventArgs> handler)
		{
			countdownFinished -= handler;
		}

		public void AddEntityActivated(EventHandler<TimedEntityRegistry.RecordEventArgs> handler)
		{
			entityActivated += handler;
		}

		public void RemoveEntityActivated(EventHandler<TimedEntityRegistry.RecordEventArgs> handler)
		{
			entityActivated -= handler;
		}

		public void AddEntityDeactivated(EventHandler<TimedEntityRegistry.RecordEventArgs> handler)
		{
			entityDeactivated += handler;
		}

		public void RemoveEntityDeactivated(EventHandler<TimedEntityRegistry.RecordEventArgs> handler)
		{
			entityDeactivated -= handler;
		}

		public void AddEntityExpired(EventHandler<TimedEntityRegistry.ExpiredEventArgs> handler)
		{
			entityExpired += handler;
		}

		public void RemoveEntityExpired(EventHandler<TimedEntityRegistry.ExpiredEventArgs> handler)
		{
			entityExpired -= handler;
		}

		/// <summary>
		/// Carries the command that was created, or the one that was cleared, by an activation or
		/// deactivation.
		/// </summary>
		public class RecordEventArgs : EventArgs
		{
			public Game2.MoveCommand Record { get; private set; }

			public RecordEventArgs(Game2.MoveCommand record)
			{
				this.Record = record;
			}
		}

		public class ExpiredEventArgs : EventArgs
		{
			public Game2.MoveCommand Record { get; private set; }

			public ExpiredEventArgs(Game2.MoveCommand record)
			{
				this.Record = record;
			}
		}

		/// <summary>
		/// A tracked entity maps to null while inactive and to its current MoveCommand while
		/// active.
		/// </summary>
		private readonly Dictionary<Nodes.ProducerEffect, Game2.MoveCommand> records = new Dictionary<Nodes.ProducerEffect, Game2.MoveCommand>();

		/// <summary>
		/// A negative value means no countdown is running. SetTimeRemaining arms the countdown with
		/// a positive value.
		/// </summary>
		private float timeRemaining = -1f;

		public TimedEntityRegistry(global::Views.ISession session)
		{
		}

		/// <summary>
		/// Dictionary.Add throws if the entity is already tracked.
		/// </summary>
		internal void TrackEntity(Nodes.ProducerEffect entity)
		{
			this.records.Add(entity, null);
		}

		internal void UntrackEntity(Nodes.ProducerEffect entity)
		{
			this.records.Remove(entity);
		}

		internal IEnumerable<Nodes.ProducerEffect> GetTrackedEntities()
		{
			return records.Keys;
		}

		internal void SetTimeRemaining(float time)
		{
			this.timeRemaining = time;
		}

		/// <summary>
		/// A new command replaces any previous one. The indexer also inserts an entity that was
		/// never tracked.
		/// </summary>
		internal void ActivateEntity(Nodes.ProducerEffect entity)
		{
			Game2.MoveCommand command = new Game2.MoveCommand(entity);
			this.records[entity] = command;
			this.entityActivated(this, new TimedEntityRegistry.RecordEventArgs(command));
		}

		/// <summary>
		/// Throws KeyNotFoundException for an untracked entity. For a tracked but inactive entity,
		/// the raised event carries a null command.
		/// </summary>
		internal void DeactivateEntity(Nodes.ProducerEffect entity)
		{
			Game2.MoveCommand command = this.records[entity];
			this.records[entity] = null;
			this.entityDeactivated(this, new TimedEntityRegistry.RecordEventArgs(command));
		}

		/// <summary>
		/// The entity must be active. Otherwise its record is null and Start throws.
		/// </summary>
		internal void UpdateEntityAttribute(Nodes.ProducerEffect entity, Nodes.Unit unit, float value)
		{
			Game2.MoveCommand command = this.records[entity];
			command.Start(unit, value);
		}

		internal Dictionary<Nodes.ProducerEffect, Game2.MoveCommand> GetEntityRecords()
		{
			return this.records;
		}

		/// <summary>
		/// Each tick first checks the countdown, then walks all active commands. Expiry events are
		/// raised only after the walk, so handlers can change records without disturbing the
		/// enumeration.
		/// </summary>
		internal void AdvanceTime(float delta)
		{
			// Fires only when the timer crosses from above zero to below zero within one tick. For
			// example, 0.5 with delta 0.7 fires and leaves -0.2, and later ticks stay negative and
			// never fire again. A tick that lands exactly on 0, such as 0.3 with delta 0.3, does
			// not fire, and no later tick fires either.
			if (this.timeRemaining > 0f && this.timeRemaining - delta < 0f)
			{
				this.countdownFinished(this, null);
			}
			this.timeRemaining -= delta;
			List<Game2.MoveCommand> list = null;
			// Only non-null commands that are locked and not backward count down.
			foreach (Game2.MoveCommand current in this.records.Values)
			{
				if (current != null && current.IsLocked() && !current.IsBackward())
				{
					// A command is reported when this tick takes its speed below zero. Speeds keep
					// decreasing afterwards, so a command at 0.1 with delta 0.25 ends at -0.15 and
					// is reported again on every later tick while it stays locked and not
					// backward.
					if (current.GetSpeed() - delta < 0f)
					{
						if (list == null)
						{
							list = new List<Game2.MoveCommand>();
						}
						list.Add(current);
					}
					current.SetSpeed(current.GetSpeed() - delta);
				}
			}
			if (list != null)
			{
				foreach (Game2.MoveCommand current2 in list)
				{
					this.entityExpired(this, new TimedEntityRegistry.ExpiredEventArgs(current2));
				}
			}
		}
	}

	/// <summary>
	/// Mediator that turns spawn and screen messages into PrefabViewManager calls, and drives the
	/// manager's Tick from the scheduler between GetSettings and GetContext.
	/// </summary>
	public sealed class ViewMessageHandler : Nodes.ViewMediator<ViewMessageHandler>
	{
		private readonly Sessions.CallbackScheduler scheduler;
		private PrefabViewManager viewManager;

		public ViewMessageHandler(PrefabViewManager viewManager, Sessions.CallbackScheduler scheduler)
		{
			this.viewManager = viewManager;
			this.scheduler = scheduler;
		}

		public override void Activate()
		{
			((App.Actions.Context<ViewMessageHandler>)this).B().Attach((App.Threading.IEntity)this, new string[]
			{
				App.Actions.EventKey<ViewSpawnRequest>.BCc,
				App.Actions.EventKey<Hud.ScreenRequest>.BCc
			});
		}

		public override void HandleMessage(App.Threading.IMessage message)
		{
			// A ScreenRequest reattaches every view on node Level to the display Target. Spawn
			// requests always create transient views with their own offset.
			if (App.Actions.EventKey<Hud.ScreenRequest>.BCc == ((App.Threading.IMessage)message).GetKey())
			{
				// The key check above selects the branch. The as cast relies on a message with
				// that key really being a ScreenRequest.
				Hud.ScreenRequest request = message as Hud.ScreenRequest;
				viewManager.RebindViews(request.Level, request.Target);
				return;
			}
			if (App.Actions.EventKey<ViewSpawnRequest>.BCc == ((App.Threading.IMessage)message).GetKey())
			{
				ViewSpawnRequest spawn = message as ViewSpawnRequest;
				viewManager.AddCustomViewWithOffset(spawn.ViewKind, spawn.CustomData, spawn.PrefabPath, spawn.InstanceName, spawn.Position, spawn.Offset);
			}
		}

		/// <summary>
		/// Listeners are notified only after the tick is scheduled.
		/// </summary>
		public override void GetSettings()
		{
			this.scheduler.Schedule(new Sessions.CallbackScheduler.TickHandler(this.viewManager.Tick));
			this.NotifyListeners();
		}

		public override void GetContext()
		{
			this.scheduler.Unschedule(new Sessions.CallbackScheduler.TickHandler(this.viewManager.Tick));
		}

		internal void SpawnView(Common2.ClientConfig position, Common2.ClientConfig offset, string prefabPath)
		{
			this.viewManager.AddViewAt(position, offset, prefabPath);
		}

		/// <summary>
		/// These helpers create detached, transient views: views with no node, placed directly at
		/// the given position.
		/// </summary>
		internal void SpawnViewWithData(Common2.ClientConfig position, Common2.ClientConfig offset, string prefabPath, Life.Unity.Model.ViewCustomDataSet customData, string tag)
		{
			this.viewManager.AddViewAtWithData(position, offset, prefabPath, customData, tag);
		}
	}

	/// <summary>
	/// Loads prefabs by path, keeps pools of their instances, and places them as views. Requests
	/// with a node may wait for the node's presented view and for the prefab load. Non-transient
	/// requests are tracked per node so they can be replaced or cancelled. Transient ones leave
	/// through their timed-destruction callback.
	/// </summary>
	public sealed class PrefabViewManager
	{
		private readonly App.Actions.ContactPresenter presenter;

		private readonly IAnimationSink animationSink;

		/// <summary>
		/// Every live view, transient or not. RebindViews searches this list.
		/// </summary>
		private readonly List<PrefabViewManager.ViewInstance> views = new List<PrefabViewManager.ViewInstance>();

		/// <summary>
		/// Only non-transient views, grouped by node. RemoveView and RemoveAllViews reach views
		/// only through this map.
		/// </summary>
		private readonly Dictionary<Handlers.QuantifiedNode, List<PrefabViewManager.ViewInstance>> viewsByNode = new Dictionary<Handlers.QuantifiedNode, List<PrefabViewManager.ViewInstance>>();

		/// <summary>
		/// Initial capacity for each per-node pending list. It is not a limit.
		/// </summary>
		private readonly int pendingCapacity = 5;

		/// <summary>
		/// Non-transient requests that have not yet produced a view. CreateAttachedView removes a
		/// request from here once it runs.
		/// </summary>
		private readonly Dictionary<Handlers.QuantifiedNode, List<PrefabViewManager.PendingRequest>> pendingByNode = new Dictionary<Handlers.QuantifiedNode, List<PrefabViewManager.PendingRequest>>();

		/// <summary>
		/// Requests waiting for a prefab whose load is in flight. The presence of a key means one
		/// load for that path has already started.
		/// </summary>
		private readonly Dictionary<string, List<PrefabViewManager.PendingRequest>> pendingByPrefab = new Dictionary<string, List<PrefabViewManager.PendingRequest>>();

		/// <summary>
		/// Per path, the first entry is the loaded prefab, followed by instances returned to the
		/// pool. A key appears here only once the prefab has finished loading and batching.
		/// </summary>
		private readonly Dictionary<string, List<GameObject>> pooledObjects = new Dictionary<string, List<GameObject>>();

		/// <summary>
		/// Maps each handed-out instance that has an ISelectable to its path, so ReturnToPool can
		/// find the right list.
		/// </summary>
		private readonly Dictionary<Game2.ISelectable, string> poolKeys = new Dictionary<Game2.ISelectable, string>();

		public PrefabViewManager(App.Actions.ContactPresenter presenter, IAnimationSink animationSink)
		{
			this.presenter = presenter;
			this.animationSink = animationSink;
		}

		public void AddView(Handlers.QuantifiedNode node, string prefabPath, string instanceName, Common2.ClientConfig position, Common2.ClientConfig offset)
		{
			this.AddViewWithData(node, prefabPath, instanceName, position, offset, null, string.Empty);
		}

		public void AddViewWithData(Handlers.QuantifiedNode node, string prefabPath, string instanceName, Common2.ClientConfig position, Common2.ClientConfig offset, Life.Unity.Model.ViewCustomDataSet customData, string tag)
		{
			PrefabViewManager.PendingRequest request = new PrefabViewManager.PendingRequest();
			request.isTransient = false;
			request.viewKind = node;
			request.instanceName = instanceName;
			request.customData = customData;
			request.position = position;
			request.offset = offset;
			request.isActive = true;
			this.RequestView(prefabPath, request);
		}

		/// <summary>
		/// Transient view on a node, with the fixed UpBack offset (0, 1, -1).
		/// </summary>
		public void AddCustomView(Handlers.QuantifiedNode node, Life.Unity.Model.ViewCustomDataSet customData, string prefabPath, string instanceName, Common2.ClientConfig position)
		{
			PrefabViewManager.PendingRequest request = new PrefabViewManager.PendingRequest();
			request.isTransient = true;
			request.viewKind = node;
			request.instanceName = instanceName;
			request.customData = customData;
			request.position = position;
			request.offset = DirectionOffsets.UpBack;
			request.isActive = true;
			this.RequestView(prefabPath, request);
		}

		public void AddCustomViewWithOffset(Handlers.QuantifiedNode node, Life.Unity.Model.ViewCustomDataSet customData, string prefabPath, string instanceName, Common2.ClientConfig position, Common2.ClientConfig offset)
		{
			PrefabViewManager.PendingRequest request = new PrefabViewManager.PendingRequest();
			request.isTransient = true;
			request.viewKind = node;
			request.instanceName = instanceName;
			request.customData = customData;
			request.position = position;
			request.offset = offset;
			request.isActive = true;
			this.RequestView(prefabPath, request);
		}

		public void AddViewAt(Common2.ClientConfig position, Common2.ClientConfig offset, string prefabPath)
		{
			this.AddViewAtWithData(position, offset, prefabPath, null, string.Empty);
		}

		/// <summary>
		/// Creates a request with no node, so it always resolves to a detached view. The tag
		/// parameter is not stored in the request.
		/// </summary>
		public void AddViewAtWithData(Common2.ClientConfig position, Common2.ClientConfig offset, string prefabPath, Life.Unity.Model.ViewCustomDataSet customData, string tag)
		{
			PrefabViewManager.PendingRequest request = new PrefabViewManager.PendingRequest();
			request.isTransient = true;
			request.customData = customData;
			request.isActive = true;
			request.position = position;
			request.offset = offset;
			this.RequestView(prefabPath, request);
		}

		/// <summary>
		/// Replaces nothing. It only removes the view chosen by Enumerables.C among the node's
		/// views with the name filter, and cancels a pending request with the same node and name. A
		/// null or unknown node leaves views untouched.
		/// </summary>
		public void RemoveView(Handlers.QuantifiedNode node, string instanceName)
		{
			PrefabViewManager.InstanceNameFilter filter = new PrefabViewManager.InstanceNameFilter();
			filter.instanceName = instanceName;
			if (null != node)
			{
				if (this.viewsByNode.ContainsKey(node))
				{
					List<PrefabViewManager.ViewInstance> list = this.viewsByNode[node];
					PrefabViewManager.ViewInstance view = Algorithms.Enumerables.C<PrefabViewManager.ViewInstance>(list, new Func<PrefabViewManager.ViewInstance, bool>(filter.MatchesInstanceName));
					if (view != null)
					{
						Game2.IDataBindable bindable = ((Component)view.ViewCore.C()).GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable;
						if (bindable != null)
						{
							bindable.a();
						}
						this.views.Remove(view);
						this.viewsByNode[node].Remove(view);
						view.StopTracking();
						this.ReturnToPool(((Component)view.ViewCore.C()).gameObject);
					}
				}
				// Cancelling also covers a request already queued in pendingByPrefab or watched by
				// the presenter. That request is still the same object, so the later create call
				// sees isActive false and does nothing.
				PrefabViewManager.PendingRequest pending = this.FindPending(node, filter.instanceName);
				if (pending != null)
				{
					pending.Cancel();
					this.pendingByNode[node].Remove(pending);
				}
			}
		}

		/// <summary>
		/// Clears a node completely: it removes the node's views and the node key, cancels all of
		/// its pending requests, and keeps an empty pending list.
		/// </summary>
		public void RemoveAllViews(Handlers.QuantifiedNode node)
		{
			if (null != node)
			{
				if (this.viewsByNode.ContainsKey(node))
				{
					// Iterates backwards because each pass removes the current element from the
					// list being indexed.
					for (int i = this.viewsByNode[node].Count - 1; i >= 0; i--)
					{
						PrefabViewManager.ViewInstance view = this.viewsByNode[node][i];
						Game2.IDataBindable bindable = ((Component)view.ViewCore.C()).GetComponent(typeof(Game2.IDataBindable)) as Game2.IDataBindable;
						if (bindable != null)
						{
							bindable.a();
						}
						this.views.Remove(view);
						this.viewsByNode[node].Remove(view);
						view.StopTracking();
						this.ReturnToPool(((Component)view.ViewCore.C()).gameObject);
					}
					this.viewsByNode.Remove(node);
				}
				if (this.pendingByNode.ContainsKey(node))
				{
					foreach (PrefabViewManager.PendingRequest current in this.pendingByNode[node])
					{
						current.Cancel();
					}
					this.pendingByNode[node].Clear();
				}
			}
		}

		/// <summary>
		/// Passes the views and a kind predicate to Enumerables.H. For each view it yields, the
		/// view switches to the new attached view and its recomputed WorldPosition is passed to
		/// ViewCore.A.
		/// </summary>
		public void RebindViews(Handlers.QuantifiedNode node, Game2.ButterflyBody attachedView)
		{
			PrefabViewManager.KindFilter filter = new PrefabViewManager.KindFilter();
			filter.viewKind = node;
			foreach (PrefabViewManager.ViewInstance current in Algorithms.Enumerables.H<PrefabViewManager.ViewInstance>(this.views, new Func<PrefabViewManager.ViewInstance, bool>(filter.MatchesKind)))
			{
				current.ReattachView(attachedView);
				current.ViewCore.A(current.WorldPosition);
			}
		}

		/// <summary>
		/// Entry point for every Add method. Non-transient requests become pending immediately. A
		/// request whose node is neither in the presenter's context nor flagged by GetKind is
		/// deferred until the presenter reports that node.
		/// </summary>
		private void RequestView(string prefabPath, PrefabViewManager.PendingRequest request)
		{
			PrefabViewManager.LoadContext context = new PrefabViewManager.LoadContext();
			// The field named instanceName carries the prefab path here, and OnViewLoaded passes
			// it on as the path.
			context.instanceName = prefabPath;
			context.request = request;
			context.owner = this;
			if (!context.request.isTransient)
			{
				this.AddPending(context.request);
			}
			if (null == context.request.viewKind)
			{
				this.ResolveView(context.instanceName, context.request);
				return;
			}
			if (!this.presenter.Context().Contains(context.request.viewKind) && !context.request.viewKind.GetKind())
			{
				this.presenter.Context().Watch(context.request.viewKind, new Action<Handlers.QuantifiedNode, Game2.ButterflyBody>(context.OnViewLoaded));
				return;
			}
			this.ResolveView(context.instanceName, context.request);
		}

		/// <summary>
		/// Builds the view at once if the prefab is pooled. Otherwise it queues the request behind
		/// a single load per path. For example, three requests for one unloaded path start one
		/// LoadAssets call, and all three are served in OnBatchLoaded.
		/// </summary>
		private void ResolveView(string prefabPath, PrefabViewManager.PendingRequest request)
		{
			if (this.IsPooled(prefabPath))
			{
				if (null != request.viewKind)
				{
					this.CreateAttachedView(prefabPath, request);
					return;
				}
				this.CreateDetachedView(prefabPath, request);
				return;
			}
			if (!this.pendingByPrefab.ContainsKey(prefabPath))
			{
				this.pendingByPrefab.Add(prefabPath, new List<PrefabViewManager.PendingRequest>());
				this.pendingByPrefab[prefabPath].Add(request);
				// The request is passed as the callback argument, and the load handle is kept on
				// the first request only.
				request.loadHandle = this.presenter.Store().LoadAssets<GameObject>(new string[] { prefabPath }, new Callback<GameObject>(this.OnPrefabsLoaded), new object[] { request }, true);
				return;
			}
			this.pendingByPrefab[prefabPath].Add(request);
		}

		/// <summary>
		/// Each loaded prefab is deactivated before it is queued in the font cache. It enters the
		/// pool only once that batch callback runs.
		/// </summary>
		private void OnPrefabsLoaded(Dictionary<string, GameObject> prefabs, object[] args)
		{
			foreach (KeyValuePair<string, GameObject> value in prefabs)
			{
				PrefabViewManager.PrefabEntry entry = new PrefabViewManager.PrefabEntry();
				entry.entry = value;
				PrefabViewManager.PrefabBatchContext context = new PrefabViewManager.PrefabBatchContext();
				context.entry = entry;
				context.owner = this;
				context.prefab = entry.entry.Value;
				context.prefab.SetActive(false);
				Game2.AtlasFontCache.GetInstance(this.presenter.Store()).EnqueueObject(context.prefab, new Game2.AtlasFontCache.BatchCallback(context.OnBatchLoaded), null);
			}
		}

		/// <summary>
		/// Does nothing for a cancelled request. If the node is neither in the presenter's context
		/// nor both GetKind-flagged and transient, the request is dropped without a view or any
		/// pool use.
		/// </summary>
		private void CreateAttachedView(string prefabPath, PrefabViewManager.PendingRequest request)
		{
			if (!request.isActive)
			{
				return;
			}
			if (this.pendingByNode.ContainsKey(request.viewKind) && this.pendingByNode[request.viewKind].Contains(request))
			{
				this.pendingByNode[request.viewKind].Remove(request);
			}
			if (this.presenter.Context().Contains(request.viewKind) || (request.viewKind.GetKind() && request.isTransient))
			{
				GameObject gameObject = this.TakeFromPool(prefabPath);
				Game2.ButterflyBody attachedView;
				// A node for which GetKind is true gets no attached view. Its position then comes
				// from the node itself in GetBasePosition.
				if (!request.viewKind.GetKind())
				{
					attachedView = this.presenter.Context().Fetch(request.viewKind);
				}
				else
				{
					attachedView = null;
				}
				// Only non-transient views track their attached view, because the last argument is
				// true only for them.
				PrefabViewManager.ViewInstance view = new PrefabViewManager.ViewInstance(gameObject.GetComponent(typeof(Game2.ButterflyBody)) as Game2.ButterflyBody, request.viewKind, attachedView, request.instanceName, request.position, request.offset, !request.isTransient);
				this.RegisterView(view, request, gameObject);
			}
		}

		private void CreateDetachedView(string prefabPath, PrefabViewManager.PendingRequest request)
		{
			if (!request.isActive)
			{
				return;
			}
			GameObject gameObject = this.TakeFromPool(prefabPath);
			PrefabViewManager.ViewInstance view = new PrefabViewManager.ViewInstance(gameObject.GetComponent(typeof(Game2.ButterflyBody)) as Game2.ButterflyBody, request.position, !request.isTransient);
			this.RegisterView(view, request, gameObject);
		}

		/// <summary>
		/// Activates the instance, hands custom data to dialogue triggers, records the view, and
		/// for transient views starts their timed destruction.
		/// </summary>
		private void RegisterView(PrefabViewManager.ViewInstance view, PrefabViewManager.PendingRequest request, GameObject gameObject)
		{
			PrefabViewManager.DestructionContext context = new PrefabViewManager.DestructionContext();
			context.view = view;
			context.gameObject = gameObject;
			context.owner = this;
			context.gameObject.SetActive(true);
			Game2.IDialogueTriggers triggers = context.gameObject.GetComponent(typeof(Game2.IDialogueTriggers)) as Game2.IDialogueTriggers;
			if (triggers != null && request.customData != null)
			{
				// The presenter is added to the custom data under the key returned by
				// Text2.Messages2.jE before the data is handed to the triggers.
				request.customData.Add(Text2.Messages2.jE(), this.presenter);
				triggers.A(request.customData);
			}
			if (!request.isTransient)
			{
				if (this.viewsByNode.ContainsKey(request.viewKind))
				{
					// A node that already has views first loses any view with the same instance
					// name, so at most one view per node and name is kept.
					this.RemoveView(request.viewKind, request.instanceName);
				}
				else
				{
					this.viewsByNode.Add(request.viewKind, new List<PrefabViewManager.ViewInstance>());
				}
				this.viewsByNode[request.viewKind].Add(context.view);
			}
			this.views.Add(context.view);
			context.view.ViewCore.A(this.animationSink);
			// Transient views are never added to viewsByNode. The destruction callback is
			// therefore their path out, and one without a ConditionTimedDestructionBase stays in
			// views.
			if (request.isTransient)
			{
				LifeViewMonoBehaviour.ConditionTimedDestructionBase destruction = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ConditionTimedDestructionBase>(context.gameObject, true);
				if (null != destruction)
				{
					destruction.RestartTimerWithCallback(false, new Action<LifeViewMonoBehaviour.ConditionTimedDestructionBase>(context.OnDestructionComplete));
				}
			}
			foreach (UIPanel current in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UIPanel>(context.gameObject, true))
			{
				current.Refresh();
			}
		}

		internal void Tick(float delta)
		{
		}

		/// <summary>
		/// Newest request wins: any earlier pending request with the same node and instance name is
		/// cancelled and removed before this one is added. Requests without a node are not tracked.
		/// </summary>
		private void AddPending(PrefabViewManager.PendingRequest request)
		{
			if (null != request.viewKind)
			{
				if (!this.pendingByNode.ContainsKey(request.viewKind))
				{
					this.pendingByNode.Add(request.viewKind, new List<PrefabViewManager.PendingRequest>(this.pendingCapacity));
				}
				List<PrefabViewManager.PendingRequest> list = this.pendingByNode[request.viewKind];
				for (int i = list.Count - 1; i >= 0; i--)
				{
					PrefabViewManager.PendingRequest existing = list[i];
					if (request.MatchesRequest(existing))
					{
						existing.Cancel();
						list.RemoveAt(i);
					}
				}
				this.pendingByNode[request.viewKind].Add(request);
			}
		}

		private PrefabViewManager.PendingRequest FindPending(Handlers.QuantifiedNode node, string instanceName)
		{
			if (this.pendingByNode.ContainsKey(node))
			{
				foreach (PrefabViewManager.PendingRequest current in this.pendingByNode[node])
				{
					if (current.MatchesKey(node, instanceName))
					{
						return current;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Dictionary.Add throws if the path is already pooled. OnBatchLoaded runs this once per
		/// completed load.
		/// </summary>
		private void AddToPool(string key, GameObject prefab)
		{
			this.pooledObjects.Add(key, new List<GameObject>
			{
				prefab
			});
		}

		/// <summary>
		/// With more than one entry, the first one is handed out and removed. With exactly one,
		/// that entry is cloned instead. The list therefore never drops below one object to clone
		/// from. An unpooled path returns null.
		/// </summary>
		private GameObject TakeFromPool(string key)
		{
			if (this.pooledObjects.ContainsKey(key))
			{
				GameObject go = null;
				if (1 < this.pooledObjects[key].Count)
				{
					go = this.pooledObjects[key][0];
					this.pooledObjects[key].Remove(go);
				}
				else
				{
					go = UnityEngine.Object.Instantiate(this.pooledObjects[key][0]) as GameObject;
					Life.Unity.Utility.UnityGameObjectHelper.Init(go, new object[0]);
				}
				Game2.ISelectable selectable = go.GetComponent(typeof(Game2.ISelectable)) as Game2.ISelectable;
				if (selectable != null)
				{
					// Dictionary.Add throws if the same selectable is handed out again without
					// being returned first.
					this.poolKeys.Add(selectable, key);
				}
				return go;
			}
			return null;
		}

		/// <summary>
		/// Only instances carrying an ISelectable are deactivated and put back under the path
		/// recorded for them. Any other instance is destroyed.
		/// </summary>
		private void ReturnToPool(GameObject gameObject)
		{
			Game2.ISelectable selectable = gameObject.GetComponent(typeof(Game2.ISelectable)) as Game2.ISelectable;
			if (selectable != null)
			{
				selectable.B();
				gameObject.SetActive(false);
				string key = this.poolKeys[selectable];
				this.poolKeys.Remove(selectable);
				this.pooledObjects[key].Add(gameObject);
				return;
			}
			UnityEngine.Object.Destroy(gameObject);
		}

		private bool IsPooled(string key)
		{
			return this.pooledObjects.ContainsKey(key);
		}

		/// <summary>
		/// Request state shared between the pending maps, the load queue and the callbacks. Cancel
		/// clears isActive, and both create methods check it before doing anything.
		/// </summary>
		private class PendingRequest
		{
			public bool isTransient;
			public Handlers.QuantifiedNode viewKind;
			public string instanceName;
			public Life.Unity.Model.ViewCustomDataSet customData;
			public Common2.ClientConfig position;
			public Common2.ClientConfig offset;
			public App.Threading.IStreamReader loadHandle;
			public bool isActive;

			public void Cancel()
			{
				this.isActive = false;
			}

			public bool MatchesRequest(PrefabViewManager.PendingRequest other)
			{
				return this.MatchesKey(other.viewKind, other.instanceName);
			}

			/// <summary>
			/// A match needs both the same node and an equal instance name. Two requests with no
			/// node and the same name therefore match.
			/// </summary>
			public bool MatchesKey(Handlers.QuantifiedNode node, string name)
			{
				return this.viewKind == node && this.instanceName == name;
			}
		}

		/// <summary>
		/// Placed view. Its world position is its base position plus the anchor. The base position
		/// comes from the attached view, from a map-item node, or is zero.
		/// </summary>
		private class ViewInstance
		{
			private Common2.ClientConfig anchor;

			public Game2.ButterflyBody ViewCore { get; private set; }

			public Handlers.QuantifiedNode ViewKind { get; private set; }

			public Game2.ButterflyBody AttachedView { get; private set; }

			public string InstanceName { get; private set; }

			public Common2.ClientConfig WorldPosition
			{
				get { return this.GetBasePosition() + this.anchor; }
			}

			public Common2.ClientConfig Position { get; private set; }

			public bool IsTracking { get; private set; }

			public ViewInstance(Game2.ButterflyBody view, Handlers.QuantifiedNode viewKind, Game2.ButterflyBody attachedView, string instanceName, Common2.ClientConfig anchor, Common2.ClientConfig offset, bool isTracking) : this(view, isTracking)
			{
				this.ViewKind = viewKind;
				this.InstanceName = instanceName;
				this.anchor = anchor;
				// The second and third values are remapped by v*0.5+0.5, turning the range -1..1
				// into 0..1. UpBack (0, 1, -1) gives (0, 1, 0).
				this.Position = new Common2.ClientConfig(offset.A(), offset.a() * 0.5f + 0.5f, offset.B() * 0.5f + 0.5f);
				this.ReattachView(attachedView);
				this.ViewCore.A(this.WorldPosition);
			}

			/// <summary>
			/// Detached view. It is placed once at the given position and keeps no node, anchor or
			/// attached view.
			/// </summary>
			public ViewInstance(Game2.ButterflyBody view, Common2.ClientConfig position, bool isTracking) : this(view, isTracking)
			{
				this.ViewKind = null;
				this.ViewCore.A(position);
			}

			private ViewInstance(Game2.ButterflyBody view, bool isTracking)
			{
				this.ViewCore = view;
				this.IsTracking = isTracking;
			}

			/// <summary>
			/// For a tracking view, passes its change callback to AttachedView.a. Views that are
			/// not tracking skip this.
			/// </summary>
			public void StopTracking()
			{
				if (this.IsTracking && this.AttachedView != null)
				{
					this.AttachedView.a(new Action<Game2.ButterflyBody>(this.OnAttachedViewChanged));
				}
			}

			/// <summary>
			/// Passes the callback to a on the old attached view and to A on the new one, so only
			/// the current attached view holds it.
			/// </summary>
			public void ReattachView(Game2.ButterflyBody attachedView)
			{
				if (this.IsTracking && this.AttachedView != null)
				{
					this.AttachedView.a(new Action<Game2.ButterflyBody>(this.OnAttachedViewChanged));
				}
				this.AttachedView = attachedView;
				if (this.IsTracking && this.AttachedView != null)
				{
					this.AttachedView.A(new Action<Game2.ButterflyBody>(this.OnAttachedViewChanged));
				}
			}

			/// <summary>
			/// Each change on the attached view recomputes WorldPosition and passes it to
			/// ViewCore.A.
			/// </summary>
			private void OnAttachedViewChanged(Game2.ButterflyBody view)
			{
				this.ViewCore.A(this.WorldPosition);
			}

			private Common2.ClientConfig GetBasePosition()
			{
				if (this.AttachedView == null)
				{
					if (App.Core.TypeUtil.Is<Nodes.MapItem>(this.ViewKind))
					{
						Nodes.MapItem item = this.ViewKind as Nodes.MapItem;
						Common2.ClientConfig result = new Common2.ClientConfig((float)item.GetX(), 0f, (float)item.GetY());
						// The map item's X and Y become the first and third components, and the
						// footprint's Gap is added to the value read through a().
						result.a(result.a() + (float)item.GetFootprint().Gap);
						return result;
					}
				}
				else
				{
					// The attached view's A() plus Position scaled component by component by its
					// B(). Position thus acts as a 0..1 fraction of B().
					Common2.ClientConfig position = this.AttachedView.A() + new Common2.ClientConfig(this.Position.A() * this.AttachedView.B().A(), this.Position.a() * this.AttachedView.B().a(), this.Position.B() * this.AttachedView.B().B());
					return position;
				}
				// Used when the view has no attached view and its node is not a MapItem.
				return Common2.ClientConfig.Zero;
			}
		}

		private sealed class InstanceNameFilter
		{
			public string instanceName;

			public bool MatchesInstanceName(PrefabViewManager.ViewInstance view)
			{
				return view.InstanceName == this.instanceName;
			}
		}

		private sealed class KindFilter
		{
			public Handlers.QuantifiedNode viewKind;

			public bool MatchesKind(PrefabViewManager.ViewInstance view)
			{
				return view.ViewKind == this.viewKind;
			}
		}

		/// <summary>
		/// Keeps the prefab path and request while the presenter is waiting for the node. The node
		/// and view passed to OnViewLoaded are ignored, and resolution resumes from the stored
		/// values.
		/// </summary>
		private sealed class LoadContext
		{
			public PrefabViewManager owner;
			public string instanceName;
			public PrefabViewManager.PendingRequest request;

			public void OnViewLoaded(Handlers.QuantifiedNode node, Game2.ButterflyBody view)
			{
				this.owner.ResolveView(this.instanceName, this.request);
			}
		}

		private sealed class PrefabEntry
		{
			public KeyValuePair<string, GameObject> entry;
		}

		/// <summary>
		/// Keeps the loaded path and prefab for the font-cache callback.
		/// </summary>
		private sealed class PrefabBatchContext
		{
			public PrefabViewManager.PrefabEntry entry;
			public GameObject prefab;
			public PrefabViewManager owner;

			/// <summary>
			/// Pools the prefab, then serves every queued request for that path. Cancelled requests
			/// are skipped inside the create methods.
			/// </summary>
			public void OnBatchLoaded(GameObject[] objects, object[] args)
			{
				string key = this.entry.entry.Key;
				this.owner.AddToPool(key, this.prefab);
				List<PrefabViewManager.PendingRequest> requests = Algorithms.Enumerables.i<PrefabViewManager.PendingRequest>(this.owner.pendingByPrefab[key]);
				// The key is removed before the views are created, and the pool now holds the
				// path. Any request arriving later therefore takes the pooled branch of
				// ResolveView.
				this.owner.pendingByPrefab.Remove(key);
				foreach (PrefabViewManager.PendingRequest current in requests)
				{
					if (null != current.viewKind)
					{
						this.owner.CreateAttachedView(key, current);
					}
					else
					{
						this.owner.CreateDetachedView(key, current);
					}
				}
			}
		}

		private sealed class DestructionContext
		{
			public PrefabViewManager owner;
			public PrefabViewManager.ViewInstance view;
			public GameObject gameObject;

			/// <summary>
			/// Runs when a transient view's timed destruction completes. It drops the view from
			/// views and returns its object to the pool.
			/// </summary>
			public void OnDestructionComplete(LifeViewMonoBehaviour.ConditionTimedDestructionBase destruction)
			{
				this.owner.views.Remove(this.view);
				this.view.StopTracking();
				this.owner.ReturnToPool(this.gameObject);
			}
		}
	}

	/// <summary>
	/// Message payload for ViewMessageHandler. A spawn always becomes a transient view with the
	/// given Offset, which defaults to UpBack.
	/// </summary>
	public sealed class ViewSpawnRequest : App.Actions.DataModel<ViewSpawnRequest>
	{
		public Handlers.QuantifiedNode ViewKind;
		public Life.Unity.Model.ViewCustomDataSet CustomData;
		public string PrefabPath;
		public string InstanceName;
		public Common2.ClientConfig Position;
		public Common2.ClientConfig Offset = DirectionOffsets.UpBack;
	}

	/// <summary>
	/// Offsets for views, in the -1..1 range that ViewInstance remaps to 0..1. DownFrontAlt holds
	/// the same values as DownFront.
	/// </summary>
	public static class DirectionOffsets
	{
		public static Common2.ClientConfig Zero = new Common2.ClientConfig(0f, 0f, 0f);

		public static Common2.ClientConfig Up = new Common2.ClientConfig(0f, 1f, 0f);

		public static Common2.ClientConfig UpBack = new Common2.ClientConfig(0f, 1f, -1f);

		public static Common2.ClientConfig UpFront = new Common2.ClientConfig(0f, 1f, 1f);

		public static Common2.ClientConfig DownFront = new Common2.ClientConfig(0f, -1f, 1f);

		public static Common2.ClientConfig DownBack = new Common2.ClientConfig(0f, -1f, -1f);

		public static Common2.ClientConfig DownFrontAlt = new Common2.ClientConfig(0f, -1f, 1f);
	}

	/// <summary>
	/// Request payload for attaching a view to a target node. Offset defaults to UpBack.
	/// </summary>
	public sealed class ViewAttachRequest : App.Actions.DataModel<ViewAttachRequest>
	{
		public Handlers.QuantifiedNode TargetKind;
		public Life.Unity.Model.ViewCustomDataSet CustomData;
		public string PrefabPath;
		public string InstanceName;
		public Common2.ClientConfig Position;
		public Common2.ClientConfig Offset = DirectionOffsets.UpBack;
	}

	/// <summary>
	/// Request payload for presenting a view at a position. Offset defaults to UpBack.
	/// </summary>
	public sealed class ViewPresentationRequest : App.Actions.DataModel<ViewPresentationRequest>
	{
		public Common2.ClientConfig Position;
		public Life.Unity.Model.ViewCustomDataSet CustomData;
		public string PrefabPath;
		[System.ObsoleteAttribute("Use CustomData object")]
		public string LegacyData;
		public Common2.ClientConfig Offset = DirectionOffsets.UpBack;
	}

	/// <summary>
	/// Request payload that names only the node whose views it concerns.
	/// </summary>
	public sealed class ViewRemoveRequest : App.Actions.DataModel<ViewRemoveRequest>
	{
		public Handlers.QuantifiedNode ViewKind;
	}
}
