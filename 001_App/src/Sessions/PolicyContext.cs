/*
 * Carries what rule nodes read during one evaluation: a MapItem for stats, the TimedNode channel
 * state the checks and actions work on, and an optional Context payload. GetTicks takes the
 * current time from the stats' parent through GetTotalBytes, so stats must be set before any time
 * check runs.
 */
namespace Sessions {
    using AnimationData;
    using App.Core;
    using Core;
    using Nodes;

    public class PolicyContext : ITimestamp {
        // Fields
        private MapItem stats;
        private TimedNode channelState;
        private Context payload;
        
        internal MapItem GetStats() {
            return this.stats;
        }

        internal void SetStats(MapItem o) {
            this.stats = o;
        }

        internal TimedNode GetChannelState() {
            return this.channelState;
        }

        internal void SetChannelState(TimedNode o) {
            this.channelState = o;
        }

        internal Context GetPayload() {
            return this.payload;
        }

        internal void SetPayload(Context o) {
            this.payload = o;
        }

        public long GetTicks() {
            return ((MessageBase)this.GetStats()).GetParent().GetTotalBytes();
        }

        /// <summary>
        /// Returns false for a null payload, so this is the test to make before PayloadAs or an
        /// as-cast.
        /// </summary>
        internal bool HasPayloadOf<T>() where T: Context {
            return ((this.GetPayload() != null) && TypeUtil.Is<T>(this.GetPayload()));
        }

        /// <summary>
        /// Returns null both for a missing payload and for one of another type.
        /// </summary>
        internal T PayloadAs<T>() where T: class, Context {
            return (this.GetPayload() as T);
        }
    }
}
