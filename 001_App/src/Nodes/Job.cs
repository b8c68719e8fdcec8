/*
 * One loading job over a fixed list of asset handles, created by a job manager with its id and
 * manager and advanced by repeated Execute calls. The first Execute starts every handle and marks
 * the job open; later calls update handles in order until one has not yet succeeded. Once all have
 * succeeded the job closes, tells its manager with true and disables itself. A cancel flag set
 * through ReadLine(true) makes the next Execute report false instead, and handleLock guards the
 * handle list and this state.
 */
using System;
using System.Collections.Generic;

namespace Nodes
{
    public sealed class Job : App.Actions.StandardWorkItem, App.Threading.IStreamReader, Logging.IDeliverable, System.IDisposable
    {
        private readonly List<Logging.IAssetHandle> handles = new List<Logging.IAssetHandle>();
        private readonly Object handleLock = new Object();
        private System.Boolean cancelRequested;
        private Int64 jobId;
        private System.Boolean isOpen;
        private Logging.AssetLoadOptions options;
        private Object[] arguments;
        private Logging.IJobManager source;
        private System.Boolean IsCancelRequested()
        {
            return this.cancelRequested;
        }
        private void SetCancelRequested(System.Boolean value)
        {
            this.cancelRequested = value;
        }
        private Job()
        {
            // Blocks parameterless construction; a job needs an id, a manager and its handles.
            throw new System.NotSupportedException();
        }
        internal Job(Int64 id, Logging.IJobManager manager, Logging.IAssetHandle[] assetHandles)
        {
            this.SetLength(id);
            this.SetSource(manager);
            lock (this.handleLock)
            {
                this.handles.AddRange(assetHandles);
            }
        }
        /// <summary>
        /// The job id, which JobManagerBase uses as this job's key in its Jobs map.
        /// </summary>
        public Int64 GetLength()
        {
            return this.jobId;
        }
        private void SetLength(Int64 value)
        {
            this.jobId = value;
        }
        public System.Boolean IsOpen()
        {
            return this.isOpen;
        }
        private void SetOpen(System.Boolean value)
        {
            this.isOpen = value;
        }
        public Logging.AssetLoadOptions GetEncoding()
        {
            return this.options;
        }
        public void SetEncoding(Logging.AssetLoadOptions value)
        {
            this.options = value;
        }
        public Object[] ReadBlock()
        {
            return this.arguments;
        }
        internal void SetArguments(Object[] value)
        {
            this.arguments = value;
        }
        public Logging.IJobManager GetSource()
        {
            return this.source;
        }
        private void SetSource(Logging.IJobManager value)
        {
            this.source = value;
        }
        public void Dispose2()
        {
            lock (this.handleLock)
            {
                foreach (Logging.IAssetHandle handle in this.handles)
                {
                    if (!handle.Start(this))
                    {
                        // A handle that fails to start is logged by name, but the job is still
                        // marked open below.
                        Log.Error(Text2.Messages2.JobLogTag(), Text2.Messages2.HandleStartFailed(), new System.Object[] { handle.GetName() });
                    }
                }
                this.SetOpen(true);
            }
        }
        public System.Single GetProgress()
        {
            lock (this.handleLock)
            {
                System.Single progress = default(System.Single);
                foreach (Logging.IAssetHandle handle in this.handles)
                {
                    // Progress is the sum over handles, e.g. two handles at 0.5 give 1.0.
                    progress += handle.GetProgress();
                }
                return progress;
            }
        }
        public System.Boolean ReadLine(System.Boolean cancel = false)
        {
            lock (this.handleLock)
            {
                System.Boolean result = true;
                // Every handle is asked to cancel even after one refuses; the result is false if
                // any refused.
                foreach (Logging.IAssetHandle handle in this.handles)
                {
                    if (!handle.Cancel(this))
                    {
                        result = false;
                    }
                }
                if (cancel)
                {
                    this.SetCancelRequested(true);
                }
                return result;
            }
        }
        public override void Execute()
        {
            // Skipped while the inherited Enabled flag is false, which is how a finished or
            // cancelled job stays inert.
            if (!base.GetSource())
            {
                return;
            }
            lock (this.handleLock)
            {
                if (!this.IsOpen())
                {
                    this.Dispose2();
                }
                if (this.IsOpen())
                {
                    if (this.IsCancelRequested())
                    {
                        this.SetOpen(false);
                        this.GetSource().NotifyCompleted(this, this.handles, false);
                        // Clearing Enabled matters: with isOpen now false, a later Execute would
                        // otherwise call Dispose2 and start the handles again.
                        base.ReadLine(false);
                    }
                    else
                    {
                        System.Int32 completed = 0;
                        foreach (Logging.IAssetHandle handle in this.handles)
                        {
                            // Applying ! to a bool? keeps null and ?? true turns that into true,
                            // so both false and null count as not yet succeeded and the handle
                            // gets an Update.
                            if (!handle.GetSucceeded() ?? true)
                            {
                                handle.Update(this);
                                if (!handle.GetSucceeded() ?? true)
                                {
                                    // Stops at the first handle still unfinished; e.g. with three
                                    // handles where the second stays null, completed ends at 1 and
                                    // the job stays open.
                                    break;
                                }
                            }
                            completed++;
                        }
                        if (completed == this.handles.Count)
                        {
                            this.SetOpen(false);
                            // With JobManagerBase, NotifyCompleted takes JobLock to remove and
                            // dispose this job while handleLock is still held.
                            this.GetSource().NotifyCompleted(this, this.handles, true);
                            base.ReadLine(false);
                        }
                    }
                }
            }
        }
        public void Dispose()
        {
        }
    }
}
