/*
 * Delivers messages to a Forwarder one at a time. A message pushed onto an empty queue is
 * forwarded at once, and later ones wait until Release forwards the oldest. The message being
 * forwarded stays at the queue head until its forward returns, and the optional change handler
 * runs after each forward.
 */
using System;
using System.Collections.Generic;

using App.Threading;

namespace App.Scenes {
    // Passes queued messages to a forwarder one at a time
    public class Relay: IDisposable {
        // Delegates
        public delegate void ChangeHandler (Relay relay);

        // Fields
        private readonly Queue<object> queue;
        private readonly ChangeHandler changeHandler;
        private readonly Forwarder forwarder;
        private Boolean isOpen;

        // Properties
        public Boolean IsEmpty {
            get {
                return  0 == queue.Count;
            }
        }

        public Boolean IsOpen {
            get {
                return  isOpen;
            }
            private set {
                isOpen = value;
            }
        }

        // Constructors
        public Relay (Forwarder forwarder, ChangeHandler changeHandler) {
            queue = new Queue<object> ();
            this.changeHandler = changeHandler;
            this.forwarder = forwarder;
            this.IsOpen = true;
        }

        // Public methods
        public void Push (Object message) {
            if (!this.IsOpen) {
                return;
            }

            // Enqueuing before forwarding keeps IsEmpty false while the target runs, so a Push
            // made from inside that call is queued instead of forwarded reentrantly.
            if (this.IsEmpty) {
                queue.Enqueue (message);
                forwarder.Forward (message);
                // Dispose may empty the queue during the forward, and Dequeue would throw on an
                // empty queue.
                if (!this.IsEmpty) {
                    queue.Dequeue();
                }
                
                if (changeHandler != null) {
                    changeHandler.Invoke (this);
                }
            } else {
                queue.Enqueue (message);
            }
        }

        public void Release () {
            if (!this.IsOpen) {
                return;
            }

            if (!this.IsEmpty) {
                // Peek leaves the message at the head while it runs. For example, Push A forwards
                // A, Push B and C queue, and Release forwards B, leaving C.
                forwarder.Forward (queue.Peek ());
                if (!this.IsEmpty) {
                    queue.Dequeue ();
                }
                
                if (changeHandler != null) {
                    changeHandler.Invoke (this);
                }
            }
        }

        // IDisposable implementation
        public void Dispose () {
            // Waiting messages are dropped, and later Push and Release calls return at once.
            this.IsOpen = false;
            queue.Clear();
        }
    }
}
