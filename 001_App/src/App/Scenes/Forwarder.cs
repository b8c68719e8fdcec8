/*
 * Wraps a single non-null rule node and passes each message it receives straight to that node's
 * Execute method.
 */
using System;

using App.Threading;

namespace App.Scenes {
    // Hands messages to a rule node for execution
    public sealed class Forwarder {
        // Fields
        private RuleNode<object> target;

        // Properties
        public RuleNode<object> Target {
            get {
                return target;
            }
            private set {
                target = value;
            }
        }

        // Constructors
        public Forwarder (RuleNode<object> target) {
            // The node is checked once here, so Forward needs no null check; the target can't be
            // replaced later because the setter is private.
            if (null == target) {
                throw new ArgumentNullException (Text2.Messages2.JN());
            }
            
            this.Target = target;
        }

        // Public methods
        public void Forward (Object message) {
            var node = this.Target;
            
            node.Execute (message);
        }

    }
}
