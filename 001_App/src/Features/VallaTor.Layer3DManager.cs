/*
 * Holds what SelectionController tracks for one entity: the units to act on, the sources and state
 * from the last Notify, and the listeners for that notification. The setters are private, so only
 * the constructor, UpdateItems, Notify and Dispose change these values.
 */
namespace Features
{
    public class ResultBatch : System.IDisposable
    {
        /// <summary>
        /// Multicast listeners; Notify calls them after the new sources and state are stored.
        /// </summary>
        private System.Action<System.Collections.Generic.IEnumerable<Core.TextEntry>, Archive.PurchaseStatus> changed;

        private Nodes.EntityBase unit;

        private System.Collections.Generic.IEnumerable<Nodes.Unit> items;

        private System.Collections.Generic.IEnumerable<Core.TextEntry> sources;

        private Archive.PurchaseStatus state;

        public Nodes.EntityBase GetUnit()
        {
            return this.unit;
        }

        private void SetUnit(Nodes.EntityBase pValue)
        {
            this.unit = pValue;
        }

        public System.Collections.Generic.IEnumerable<Nodes.Unit> GetItems()
        {
            return this.items;
        }

        private void SetItems(System.Collections.Generic.IEnumerable<Nodes.Unit> pValue)
        {
            this.items = pValue;
        }

        public System.Collections.Generic.IEnumerable<Core.TextEntry> GetSources()
        {
            return this.sources;
        }

        private void SetSources(System.Collections.Generic.IEnumerable<Core.TextEntry> pValue)
        {
            this.sources = pValue;
        }

        public Archive.PurchaseStatus GetState()
        {
            return this.state;
        }

        private void SetState(Archive.PurchaseStatus pValue)
        {
            this.state = pValue;
        }

        /// <summary>
        /// Delegate.Combine appends to the invocation list, so a handler added twice runs twice;
        /// RemoveChangeListener takes off one occurrence.
        /// </summary>
        public void AddChangeListener(System.Action<System.Collections.Generic.IEnumerable<Core.TextEntry>, Archive.PurchaseStatus> pTaskManagerInstance_OnRewardTaskCompletedEventHandler)
        {
            this.changed = (System.Action<System.Collections.Generic.IEnumerable<Core.TextEntry>, Archive.PurchaseStatus>)System.Delegate.Combine(this.changed, pTaskManagerInstance_OnRewardTaskCompletedEventHandler);
        }

        public void RemoveChangeListener(System.Action<System.Collections.Generic.IEnumerable<Core.TextEntry>, Archive.PurchaseStatus> pTaskManagerInstance_OnRewardTaskCompletedEventHandler)
        {
            this.changed = (System.Action<System.Collections.Generic.IEnumerable<Core.TextEntry>, Archive.PurchaseStatus>)System.Delegate.Remove(this.changed, pTaskManagerInstance_OnRewardTaskCompletedEventHandler);
        }

        public ResultBatch(Nodes.EntityBase pTask, System.Collections.Generic.IEnumerable<Nodes.Unit> pTaskConditions)
        {
            this.SetUnit(pTask);
            this.SetItems(pTaskConditions);
        }

        /// <summary>
        /// Clears only the entity and the units; sources, state and listeners are kept.
        /// </summary>
        public void Dispose()
        {
            this.SetUnit((Nodes.EntityBase)null);
            this.SetItems((System.Collections.Generic.IEnumerable<Nodes.Unit>)null);
        }

        /// <summary>
        /// Replaces the whole unit sequence; nothing is merged with the old items.
        /// </summary>
        public void UpdateItems(System.Collections.Generic.IEnumerable<Nodes.Unit> pToComplete)
        {
            this.SetItems(pToComplete);
        }

        public void Notify(System.Collections.Generic.IEnumerable<Core.TextEntry> pRewards, Archive.PurchaseStatus pPanelReward)
        {
            this.SetSources(pRewards);
            this.SetState(pPanelReward);
            // With no listeners, the sources and state are still stored.
            if (this.changed != null)
            {
                this.changed(pRewards, pPanelReward);
            }
        }

        /// <summary>
        /// Time left until the entity's bonus value, floored at zero. For example, a bonus of 5000
        /// with pEndTime 3000 gives 2000, and pEndTime 6000 gives 0 instead of -1000.
        /// </summary>
        public long GetRemainingTicks(long pEndTime)
        {
            return System.Math.Max(0L, this.GetUnit().GetBonus() - pEndTime);
        }
    }
}
