/*
 * Keeps running jobs keyed by a sequential id and finished asset handles keyed by the hash code of
 * their name, with the result queries, progress, cancel and release paths locking JobLock. Each
 * StartJob and StartJobs overload fills missing arguments with null and forwards to the abstract
 * StartJobs, whose implementation builds jobs through CreateJob. A job reports back through
 * NotifyCompleted, which by default calls ReleaseJob to drop it from Jobs and dispose it.
 * GetProgress and CancelAll act on all registered jobs at once.
 */
using System;
using System.Collections.Generic;

namespace App.Threading
{
    public abstract class JobManagerBase : Logging.IJobManager
    {
        protected readonly Object JobLock = new Object();
        protected readonly Dictionary<Int64, IStreamReader> Jobs = new Dictionary<Int64, IStreamReader>();
        /// <summary>
        /// Keyed by name.GetHashCode(), not by the name, so every name-based method hashes first
        /// and RemoveResultById takes that hash directly.
        /// </summary>
        protected readonly Dictionary<Int32, Logging.IAssetHandle> Results = new Dictionary<Int32, Logging.IAssetHandle>();
        protected long LastJobId;
        public abstract IStreamReader StartJobs(String[] names, Logging.AssetLoadOptions options, Object[] arguments);
        public System.Boolean HasResult(System.String name)
        {
            System.Boolean result = default(System.Boolean);
            lock (this.JobLock)
            {
                result = this.Results.ContainsKey(name.GetHashCode());
            }
            return result;
        }
        public System.Boolean IsResultSucceeded(System.String name)
        {
            lock (this.JobLock)
            {
                Int32 hash = name.GetHashCode();
                // A stored handle whose GetSucceeded() is still null makes .Value throw
                // InvalidOperationException; an absent name returns false.
                return this.Results.ContainsKey(hash) && this.Results[hash].GetSucceeded().Value;
            }
        }
        public Logging.IAssetHandle GetResult(System.String name)
        {
            lock (this.JobLock)
            {
                if (this.Results.ContainsKey(name.GetHashCode()))
                {
                    return this.Results[name.GetHashCode()];
                }
                else
                {
                    return default(Logging.IAssetHandle);
                }
            }
        }
        public System.Boolean RemoveResult(System.String name)
        {
            return this.RemoveResultById(name.GetHashCode());
        }
        public System.Boolean RemoveResultById(Int32 id)
        {
            // An id with no stored result counts as removed and returns true.
            System.Boolean result = true;
            lock (this.JobLock)
            {
                if (this.Results.ContainsKey(id))
                {
                    // The && short-circuits: if Release() returns false the entry stays in Results
                    // and false is returned.
                    result = this.Results[id].Release() && this.Results.Remove(id);
                }
            }
            return result;
        }
        public IStreamReader StartJob(String name)
        {
            return this.StartJobs(new String[] { name }, null, null);
        }
        public IStreamReader StartJobs(String[] names)
        {
            return this.StartJobs(names, null, null);
        }
        public IStreamReader StartJob(String name, Logging.AssetLoadOptions options)
        {
            return this.StartJobs(new String[] { name }, options, null);
        }
        public IStreamReader StartJobs(String[] names, Logging.AssetLoadOptions options)
        {
            return this.StartJobs(names, options, null);
        }
        public IStreamReader StartJob(String name, Logging.AssetLoadOptions options, Object[] arguments)
        {
            return this.StartJobs(new String[] { name }, options, arguments);
        }
        public virtual System.Single GetProgress()
        {
            System.Single progress;
            lock (this.JobLock)
            {
                Int32 count = this.Jobs.Count;
                System.Single total = 0f;
                foreach (System.Collections.Generic.KeyValuePair<Int64, IStreamReader> job in this.Jobs)
                {
                    total += job.Value.GetProgress();
                }
                if (0 < count)
                {
                    // Averages per-job progress, e.g. two jobs at 0.5 and 1.0 give 0.75; with no
                    // jobs the result is 1, so an idle manager reads as finished.
                    progress = total = total / count;
                }
                else
                {
                    progress = 1f;
                }
            }
            return progress;
        }
        public virtual void NotifyCompleted(IStreamReader job, System.Collections.Generic.List<Logging.IAssetHandle> handles, System.Boolean succeeded)
        {
            this.ReleaseJob(job);
        }
        public virtual System.Boolean CancelAll()
        {
            lock (this.JobLock)
            {
                foreach (System.Collections.Generic.KeyValuePair<Int64, IStreamReader> job in this.Jobs)
                {
                    // For Job instances, ReadLine(false) asks every asset handle to cancel without
                    // setting the job's cancel flag.
                    job.Value.ReadLine(false);
                }
            }
            return true;
        }
        protected IStreamReader CreateJob(Logging.IAssetHandle[] handles, Logging.AssetLoadOptions options, Object[] arguments)
        {
            Nodes.Job job = new Nodes.Job(System.Threading.Interlocked.Increment(ref LastJobId), this, handles);
            // Delegate.Combine returns the other operand when one is null, so a fresh job with no
            // options takes the caller's options, and two nulls stay null.
            job.SetEncoding((Logging.AssetLoadOptions)System.Delegate.Combine(job.GetEncoding(), options));
            job.SetArguments(arguments);
            this.Jobs.Add(LastJobId, job);
            return job;
        }
        protected void ReleaseJob(IStreamReader job)
        {
            lock (this.JobLock)
            {
                // job.GetLength() is the id CreateJob stored it under; Job returns its jobId here.
                this.Jobs.Remove(job.GetLength());
                job.Dispose();
            }
        }
    }
}
