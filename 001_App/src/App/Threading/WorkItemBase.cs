/*
 * Base work item holding a data kind, an execution policy and an Enabled flag that starts true;
 * GetSource reads the flag and ReadLine sets it.
 */
using System;

namespace App.Threading
{
    public abstract class WorkItemBase : Logging.IDeliverable
    {
        private App.Core.DataKind dataKind;
        private App.Core.ExecutionPolicy policy;
        /// <summary>
        /// Job.Execute returns immediately while this is false and clears it through ReadLine once
        /// it finishes.
        /// </summary>
        protected bool Enabled = true;
        public abstract void Execute();
        public virtual App.Core.DataKind GetLength()
        {
            return this.dataKind;
        }
        internal virtual void SetSchedule(App.Core.DataKind value)
        {
            this.dataKind = value;
        }
        public virtual App.Core.ExecutionPolicy IsOpen()
        {
            return this.policy;
        }
        public virtual void SetPolicy(App.Core.ExecutionPolicy value)
        {
            this.policy = value;
        }
        public virtual System.Boolean GetSource()
        {
            return this.Enabled;
        }
        public virtual void ReadLine(System.Boolean value)
        {
            this.Enabled = value;
        }
    }
}
