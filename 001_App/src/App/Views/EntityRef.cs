/*
 * Holds view-side mediators and small message payloads. EntityRef and ButterflyMediator subscribe
 * to event keys on Activate and, after GetSettings, wrap incoming messages in a ComponentMessage
 * and push them into a Relay built over a router stream. EntityRef also keeps one relay per record
 * node and broadcasts each message to the open ones. ButterflyMediator creates a
 * ButterflyController and has the CallbackScheduler tick it. It handles Refreshed itself and
 * forwards spawn, despawn, replace and enqueue calls to the controller. MoveCommandTracker holds
 * an optional MoveCommand per effect, counts down a timeout and each locked forward command's
 * value, and raises events when they run out.
 */
namespace App.Views
{
    using Algorithms;
    using App.Actions;
    using App.Scenes;
    using App.Threading;
    using Archive;
    using Configuration;
    using Game2;
    using Handlers;
    using Logging;
    using Nodes;
    using Sessions;
    using System;
    using System.Collections.Generic;
    using TutorialSteps;
    using global::Views;

    public sealed class EntityRef : ViewMediator<EntityRef>
    {
        public override void Activate()
        {
            ((Context<EntityRef>)this).GetContext().Attach((IEntity)this, new string[] { EventKey<Refreshed>.Id, EventKey<BatchMessage>.Id, EventKey<ElementStyled>.Id, EventKey<ReferenceAdded>.Id, EventKey<ViewReadyMessage>.Id });
        }

        public override void HandleMessage(IMessage message)
        {
            // Messages that arrive before GetSettings has built the relay are dropped.
            if (this.relay != null)
            {
                ComponentMessage wrapped = new ComponentMessage {
                    component = message
                };
                this.relay.Push(wrapped);
                // The same wrapped object goes to the main relay first and then to every open node
                // relay.
                this.Broadcast(wrapped);
            }
        }

        public override void GetSettings()
        {
            this.tracker = this.trackerFactory(this);
            // The router gets its context before its stream is created, and listeners are notified
            // only once the relay exists.
            this.router.SetContext(this);
            this.relay = new Relay(new Forwarder(this.router.CreateStream()), new Relay.ChangeHandler(this.OnRelayChanged));
            this.NotifyListeners();
        }

        public void AddNode(TimedRecord record, ProducerEffect effect)
        {
            // A record that already has a relay is ignored, so each record has at most one node.
            if (!this.relays.ContainsKey((QuantifiedNode)record))
            {
                ActionNodeBase node = this.nodeFactory(this, record, effect);
                Relay nodeRelay = new Relay(new Forwarder(node.BuildChildren()), new Relay.ChangeHandler(this.OnRelayChanged));
                this.relays.Add((QuantifiedNode)record, nodeRelay);
                // A fresh node relay receives a CompleteEvent straight away.
                nodeRelay.Push(new CompleteEvent());
            }
        }

        public void RemoveNode(TimedRecord record)
        {
            if (this.relays.ContainsKey((QuantifiedNode)record))
            {
                this.relays[(QuantifiedNode)record].Dispose();
                this.relays.Remove((QuantifiedNode)record);
            }
        }

        private void OnRelayChanged(Relay changed)
        {
            // A relay that still holds items after a change is released.
            if (!changed.IsEmpty)
            {
                changed.Release();
            }
        }

        private void Broadcast(object message)
        {
            // Broadcast works on a snapshot of the relays and pushes only to relays that are open.
            foreach (Relay nodeRelay in Enumerables.ToList<Relay>(this.relays.Values))
            {
                if (nodeRelay.IsOpen)
                {
                    nodeRelay.Push(message);
                }
            }
        }

        public EntityRef(Func<ISession, MoveCommandTracker> trackerFactory, CommandRouterBase router, Func<EntityRef, TimedRecord, ProducerEffect, ActionNodeBase> nodeFactory)
        {
            this.trackerFactory = trackerFactory;
            this.nodeFactory = nodeFactory;
            this.router = router;
        }

        private readonly Func<EntityRef, TimedRecord, ProducerEffect, ActionNodeBase> nodeFactory;
        private readonly Func<ISession, MoveCommandTracker> trackerFactory;
        private readonly CommandRouterBase router;
        private readonly Dictionary<QuantifiedNode, Relay> relays = new Dictionary<QuantifiedNode, Relay>();
        private Relay relay;
        private MoveCommandTracker tracker;
        public int Index;
    }

    public class MoveCommandTracker
    {
        /// <summary>
        /// These events are invoked directly without a null check, so handlers must be attached
        /// before the tracker raises them.
        /// </summary>
        public event EventHandler<EventArgs> TimedOut;

        public event EventHandler<MoveCommandEventArgs> CommandStarted;

        public event EventHandler<MoveCommandEventArgs> CommandEnded;

        public event EventHandler<MoveCommandExpiredEventArgs> CommandExpired;

        public MoveCommandTracker(ISession session)
        {
        }

        internal void Register(ProducerEffect effect)
        {
            // Register reserves a null slot; registering the same effect twice throws.
            this.commands.Add(effect, null);
        }

        internal void Unregister(ProducerEffect effect)
        {
            this.commands.Remove(effect);
        }

        internal void SetTimeout(float seconds)
        {
            this.timeout = seconds;
        }

        internal void StartCommand(ProducerEffect effect)
        {
            MoveCommand command = new MoveCommand(effect);
            // Overwrites any existing command, and the indexer also adds an effect that was never
            // registered.
            this.commands[effect] = command;
            this.CommandStarted(this, new MoveCommandEventArgs(command));
        }

        internal void EndCommand(ProducerEffect effect)
        {
            // Requires the effect to be present; the slot is set back to null but the key stays,
            // so Register is not needed again.
            MoveCommand command = this.commands[effect];
            this.commands[effect] = null;
            this.CommandEnded(this, new MoveCommandEventArgs(command));
        }

        internal void Move(ProducerEffect effect, Unit target, float speed)
        {
            // StartCommand must have run for this effect, because a null slot has no command to
            // start.
            MoveCommand command = this.commands[effect];
            command.Start(target, speed);
        }

        internal Dictionary<ProducerEffect, MoveCommand> GetCommands()
        {
            return this.commands;
        }

        internal void Update(float elapsed)
        {
            // Fires once as the timeout crosses zero: at 0.2 with elapsed 0.3 it fires and becomes
            // −0.1. The default of −1 keeps it off until SetTimeout.
            if ((this.timeout > 0f) && ((this.timeout - elapsed) < 0f))
            {
                this.TimedOut(this, null);
            }
            this.timeout -= elapsed;
            List<MoveCommand> expired = null;
            foreach (MoveCommand command in this.commands.Values)
            {
                // Only locked, non-backward commands count down, with GetSpeed used as the
                // remaining amount. At 0.1 with elapsed 0.16 the command expires and drops to
                // −0.06, and it expires again each tick while it stays in that condition.
                if (((command != null) && command.IsLocked()) && !command.IsBackward())
                {
                    if ((command.GetSpeed() - elapsed) < 0f)
                    {
                        if (expired == null)
                        {
                            expired = new List<MoveCommand>();
                        }
                        expired.Add(command);
                    }
                    command.SetSpeed(command.GetSpeed() - elapsed);
                }
            }
            // Expired commands are collected first and raised after the loop, so handlers do not
            // run while commands is being enumerated.
            if (expired != null)
            {
                foreach (MoveCommand command in expired)
                {
                    this.CommandExpired(this, new MoveCommandExpiredEventArgs(command));
                }
            }
        }

        private readonly Dictionary<ProducerEffect, MoveCommand> commands = new Dictionary<ProducerEffect, MoveCommand>();
        private float timeout = -1f;

        public class MoveCommandEventArgs : EventArgs
        {
            public MoveCommandEventArgs(MoveCommand command)
            {
                this.SetCommand(command);
            }

            public MoveCommand GetCommand()
            {
                return this.command;
            }

            private void SetCommand(MoveCommand value)
            {
                this.command = value;
            }

            private MoveCommand command;
        }

        public class MoveCommandExpiredEventArgs : EventArgs
        {
            public MoveCommandExpiredEventArgs(MoveCommand command)
            {
                this.SetCommand(command);
            }

            public MoveCommand GetCommand()
            {
                return this.command;
            }

            private void SetCommand(MoveCommand value)
            {
                this.command = value;
            }

            private MoveCommand command;
        }
    }

    /// <summary>
    /// Carries a producer and a name, both set only through the constructor.
    /// </summary>
    public sealed class NamedMessage : DataModel<NamedMessage>
    {
        public NamedMessage(ProducerEffect producer, string name)
        {
            this.SetProducer(producer);
            this.SetName(name);
        }

        public ProducerEffect GetProducer()
        {
            return this.producer;
        }

        private void SetProducer(ProducerEffect value)
        {
            this.producer = value;
        }

        public string GetName()
        {
            return this.name;
        }

        private void SetName(string value)
        {
            this.name = value;
        }

        private ProducerEffect producer;
        private string name;
    }

    /// <summary>
    /// Same producer-and-name data as NamedMessage, but with public fields.
    /// </summary>
    public sealed class NamedProducerMessage : DataModel<NamedProducerMessage>
    {
        public ProducerEffect producer;
        public string name;
    }

    public sealed class NamedProducerNotice : DataModel<NamedProducerNotice>
    {
        public ProducerEffect producer;
        public string name;
    }

    public sealed class SignalMessage : DataModel<SignalMessage>
    {
        public SignalMessage(ProducerEffect producer)
        {
            this.SetProducer(producer);
        }

        public ProducerEffect GetProducer()
        {
            return this.producer;
        }

        private void SetProducer(ProducerEffect value)
        {
            this.producer = value;
        }

        private ProducerEffect producer;
    }

    public sealed class ButterflyMediator : ViewMediator<ButterflyMediator>
    {
        /// <summary>
        /// Subscribes to six event keys, and of these only Refreshed gets its own branch in
        /// HandleMessage.
        /// </summary>
        public override void Activate()
        {
            ((Context<ButterflyMediator>)this).GetContext().Attach((IEntity)this, new string[] { EventKey<TypesAdded>.Id, EventKey<Refreshed>.Id, EventKey<NamedMessage>.Id, EventKey<SignalMessage>.Id, EventKey<NamedProducerMessage>.Id, EventKey<NamedProducerNotice>.Id });
        }

        public override void HandleMessage(IMessage message)
        {
            // Refreshed is handled here and not forwarded, and it needs GetSettings to have
            // created the controller. Every message carries its key.
            if (((IMessage) message).GetKey() == EventKey<Refreshed>.Id)
            {
                // The flag is set before Refresh so the grid is rebuilt in this call, and because
                // it stays set, every later Refresh also rebuilds.
                this.controller.RequestRefresh();
                this.controller.Refresh();
            }
            else if (this.relay != null)
            {
                ComponentMessage wrapped = new ComponentMessage {
                    component = message
                };
                // Unlike EntityRef, this mediator keeps no per-node relays and does not broadcast.
                this.relay.Push(wrapped);
            }
        }

        public override void GetSettings()
        {
            // The controller must exist before its Update is scheduled and before any Spawn call
            // reaches it.
            this.controller = this.controllerFactory(this);
            this.scheduler.Schedule(new CallbackScheduler.TickHandler(this.controller.Update));
            this.router.SetContext(this);
            this.relay = new Relay(new Forwarder(this.router.CreateStream()), new Relay.ChangeHandler(this.OnRelayChanged));
            this.NotifyListeners();
        }

        public override void GetContext()
        {
            // A delegate over the same controller method compares equal to the scheduled one, so
            // ticking runs only between GetSettings and this call.
            this.scheduler.Unschedule(new CallbackScheduler.TickHandler(this.controller.Update));
        }

        private void OnRelayChanged(Relay changed)
        {
            if (!changed.IsEmpty)
            {
                changed.Release();
            }
        }

        internal void Spawn(ProducerEffect effect, string behaviour)
        {
            this.controller.Spawn(effect, behaviour);
        }

        internal void Despawn(ProducerEffect effect)
        {
            this.controller.Despawn(effect);
        }

        internal void Replace(ProducerEffect effect, string behaviour)
        {
            this.controller.Replace(effect, behaviour);
        }

        internal void Enqueue(ProducerEffect effect, string behaviour)
        {
            this.controller.Enqueue(effect, behaviour);
        }

        internal void GetName()
        {
            // Rebuilds the grid only if a refresh was requested earlier.
            this.controller.Refresh();
        }

        public ButterflyMediator(Func<ISession, ButterflyController> controllerFactory, CallbackScheduler scheduler, EventRouterBase router)
        {
            this.controllerFactory = controllerFactory;
            this.scheduler = scheduler;
            this.router = router;
        }

        private readonly Func<ISession, ButterflyController> controllerFactory;
        private readonly EventRouterBase router;
        private readonly CallbackScheduler scheduler;
        private ButterflyController controller;
        private Relay relay;
    }
}
