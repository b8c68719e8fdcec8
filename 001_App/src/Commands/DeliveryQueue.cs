/*
 * Delivers requests for one observer entity to its IRequestHandler, one delivery at a time. Submit
 * delivers at once when no delivery is running and otherwise queues the request. DrainPending
 * hands queued requests to Deliver in arrival order and then delivers null. Both entry points hold
 * syncRoot and claim the busy flag through Interlocked.CompareExchange.
 */
namespace Commands {
    using Core;
    using Logging;
    using Sessions;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public sealed class DeliveryQueue {
        // Fields
        private readonly Object syncRoot;
        private readonly SubscriptionHub hub;
        private readonly Host host;
        private readonly Entity observer;
        private readonly IRequestHandler action;
        /// <summary>
        /// Holds requests submitted while busy, in arrival order; Submit never enqueues null.
        /// </summary>
        private readonly Queue<Context> pending;
        /// <summary>
        /// Set to 1 while a delivery runs and 0 otherwise, always through Interlocked.
        /// </summary>
        private long busy;

        // Methods
        public DeliveryQueue(Entity observer, IRequestHandler action, SubscriptionHub processor, Host serverModel) {
            this.syncRoot = new Object();
            this.pending = new Queue<Context>();
            // Only action and observer are checked; processor and serverModel are stored as given.
            if (action == null) {
                throw new ArgumentNullException(Text2.Messages2.eU());
            }
            if (observer == null) {
                throw new ArgumentNullException(Text2.Messages2.eu());
            }
            this.observer = observer;
            this.action = action;
            this.hub = processor;
            this.host = serverModel;
        }

        public void DrainPending() {
            Context next;
            Monitor.Enter(syncRoot);
            try {
                if (0L == Interlocked.CompareExchange(ref this.busy, 1L, 0L)) {
                    try {
                        if (0 < this.pending.Count) {
                            do {
                                if ((next = this.pending.Dequeue()) == null) {
                                    break;
                                }
                                this.Deliver(next);
                            }
                            while (0 < this.pending.Count);
                        }
                        // Null is delivered after the queue empties, and also when nothing was
                        // pending.
                        this.Deliver(null);
                    }
                    finally {
                        Interlocked.Exchange(ref this.busy, 0L);
                    }
                }
            }
            finally {
                Monitor.Exit(syncRoot);
            }
        }

        public void Submit(Context request) {
            Monitor.Enter(syncRoot);
            try {
                // Because syncRoot is reentrant, busy can be 1 here only when the handler itself
                // called Submit during a delivery. Such requests wait in pending instead of
                // nesting a delivery.
                if (0L == Interlocked.CompareExchange(ref this.busy, 1L, 0L)) {
                    try {
                        this.Deliver(request);
                    }
                    finally {
                        Interlocked.Exchange(ref this.busy, 0L);
                    }
                }
                else {
                    // A null request that arrives while busy is dropped.
                    if (request != null) {
                        this.pending.Enqueue(request);
                    }
                }
            }
            finally {
                Monitor.Exit(syncRoot);
            }
        }

        public void Deliver(Context request) {
            try {
                Context taskRequest = request;
                this.action.Handle(this.host, this.observer, taskRequest);
                // A null request still reaches the handler but triggers no listener notification.
                if (taskRequest != null) {
                    this.hub.GetListener().Notify(this.observer, taskRequest);
                }
            }
            catch (ThreadAbortException) {
            }
            catch (Exception exception) {
                // Failures are logged with the observer and request and not rethrown, so the drain
                // loop goes on to the next request.
                Log.Error(Text2.Messages2.eV(), Text2.Messages2.ev(), new object[] { exception, this.observer, request });
            }
        }

        public void Idle() {
        }
    }
}
