/*
 * Keeps one DeliveryQueue per attached entity and routes requests to it. The constructor creates
 * the PeerUpdateSender listener and passes it to host.a().A, stores the given source under
 * HandlerKey.Default, and registers handlers for eight event keys; Dispose undoes these
 * registrations and clears the entries. Attach builds a queue and a DeferredAction and gives the
 * entry to the source for its key, Detach takes it back, and Dispatch submits a request to the
 * entity's queue. Each dictionary is locked on itself.
 */
namespace Sessions {
    using App.Actions;
    using App.Core;
    using Archive;
    using Commands;
    using Core;
    using Logging;
    using Nodes;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public sealed class SubscriptionHub : CacheBase, IDisposable {
        // Fields
        private readonly Host host;
        /// <summary>
        /// Holds one DeferredAction per entity; every access locks this dictionary.
        /// </summary>
        private readonly Dictionary<Entity, DeferredAction> entries;
        /// <summary>
        /// Holds the record source per HandlerKey, set for Default by the constructor and for other
        /// keys by RegisterHandler.
        /// </summary>
        private readonly Dictionary<HandlerKey, IRecordSource> sources;
        private PeerUpdateSender listener;

        internal PeerUpdateSender GetListener() {
            return this.listener;
        }

        private void SetListener(PeerUpdateSender o) {
            this.listener = o;
        }

        // Methods
        public SubscriptionHub(Host serverModel, IRecordSource priority) {
            this.entries = new Dictionary<Entity, DeferredAction>();
            this.sources = new Dictionary<HandlerKey, IRecordSource>();
            this.host = serverModel;
            this.SetListener(new PeerUpdateSender());
            this.host.a().A(this.GetListener());
            this.sources.Add(HandlerKey.Default, priority);
            // Each request pair shares one handler type, with a new instance per key, all bound to
            // this hub.
            this.host.A().A(EventKey<JobRequest>.BCc, new Collections.JobRequestHandler(this));
            this.host.A().A(EventKey<JobCancelRequest>.BCc, new Collections.JobRequestHandler(this));
            this.host.A().A(EventKey<LinkRequest>.BCc, new Collections.LinkRequestHandler(this));
            this.host.A().A(EventKey<UnlinkRequest>.BCc, new Collections.LinkRequestHandler(this));
            this.host.A().A(EventKey<PlacementRequest>.BCc, new Collections.PlacementHandler(this));
            this.host.A().A(EventKey<RemovalRequest>.BCc, new Collections.PlacementHandler(this));
            this.host.A().A(EventKey<BasicRequest>.BCc, new Collections.BasicRequestHandler(this));
            this.host.A().A(EventKey<ExtendedRequest>.BCc, new Collections.BasicRequestHandler(this));
        }

        public void RegisterHandler(HandlerKey type, IRecordSource priority) {
            // A null source is rejected. An existing key is replaced, and entries handed to the
            // previous source are not passed to the new one.
            if (priority == null) {
                throw new ArgumentNullException(Text2.Messages2.sl());
            }
            lock (this.sources) {
                if (!this.sources.ContainsKey(type)) {
                    this.sources.Add(type, priority);
                }
                else {
                    this.sources[type] = priority;
                }
            }
        }

        public void UnregisterHandler(HandlerKey type) {
            // After removal, Attach with this key still records the entry but gives it to no
            // source, and Detach finds no source to call.
            lock (this.sources) {
                this.sources.Remove(type);
            }
        }

        public void Dispose() {
            this.host.A().A(EventKey<JobRequest>.BCc, EventKey<JobCancelRequest>.BCc, EventKey<LinkRequest>.BCc, EventKey<UnlinkRequest>.BCc, EventKey<PlacementRequest>.BCc, EventKey<RemovalRequest>.BCc, EventKey<BasicRequest>.BCc, EventKey<ExtendedRequest>.BCc);
            this.host.a().a<PeerUpdateSender>();
            // Entries are cleared without going through Detach, so no source is called for them.
            lock (this.entries) {
                this.entries.Clear();
            }
        }

        internal void Attach(Entity initiator, IRequestHandler request, HandlerKey type = HandlerKey.Default) {
            if (initiator == null) {
                throw new ArgumentNullException(Text2.Messages2.eu());
            }
            if (request == null) {
                throw new ArgumentNullException(Text2.Messages2.sM());
            }
            // This first check avoids building a queue for an initiator that is already attached.
            lock (this.entries) {
                if (this.entries.ContainsKey(initiator)) {
                    return;
                }
            }
            DeliveryQueue observer = new DeliveryQueue(initiator, request, this, this.host);
            DeferredAction item = new DeferredAction(observer, type);
            // DrainPending runs before the entry is published. A DeliveryQueue with nothing
            // pending still ends with Deliver(null), so Handle is called with a null request and
            // no listener notification follows.
            item.Command.DrainPending();
            lock (this.entries) {
                // Another thread may have attached the same initiator meanwhile; keep its entry.
                if (this.entries.ContainsKey(initiator)) {
                    return;
                }
                this.entries.Add(initiator, item);
            }
            // A key with no registered source leaves the entity attached and dispatchable but
            // known to no source.
            lock (this.sources) {
                IRecordSource source;
                if (this.sources.TryGetValue(type, out source)) {
                    source.Contains(item);
                }
            }
        }

        internal void Detach(Entity initiator) {
            if (initiator == null) {
                throw new ArgumentNullException(Text2.Messages2.eu());
            }
            DeferredAction entry;
            lock (this.entries) {
                this.entries.TryGetValue(initiator, out entry);
            }
            if (entry != null) {
                entry.ReadLine(false);
                lock (this.sources) {
                    IRecordSource source;
                    // Add takes every queued occurrence of the entry out of the source's queue.
                    if (this.sources.TryGetValue(entry.Mode, out source)) {
                        source.Add(entry);
                    }
                }
                // Removal from entries comes last, so Dispatch can still reach this entry's queue
                // until here.
                lock (this.entries) {
                    this.entries.Remove(initiator);
                }
            }
        }

        internal void Dispatch(Entity initiator, Context request) {
            if (initiator == null) {
                throw new ArgumentNullException(Text2.Messages2.eu());
            }
            DeferredAction entry;
            lock (this.entries) {
                this.entries.TryGetValue(initiator, out entry);
            }
            // Requests for an entity that is not attached are dropped without error.
            if (entry != null) {
                DeliveryQueue queue = entry.Command;
                // Submit runs outside the entries lock, so a slow handler holds only the queue's
                // own lock.
                queue.Submit(request);
            }
        }

        /// <summary>
        /// Calls the handler directly, with no queue, no busy flag and no listener notification.
        /// </summary>
        internal void Forward(IRequestHandler pushType, Entity initiator, Context request) {
            pushType.Handle(this.host, initiator, request);
        }

        // Nested Types
        public enum HandlerKey {
            None = 0,
            Default = 1,
            Extra = 2,
            /// <summary>
            /// Has the same value as Default, so both names address one entry in sources.
            /// </summary>
            DefaultAlias = 1
        }
    }
}
