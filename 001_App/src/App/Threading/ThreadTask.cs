namespace App.Threading {
	using System;
	using App.Core;
	using Logging;

	/// <summary>
	/// Unit of work that runs its owning pool's worker on a dedicated background thread.
	/// </summary>
	public sealed class ThreadTask : App.Core.WorkItemBase
    {
	    /// <summary>
		/// Counter used to give each worker thread a unique name
		/// </summary>
		public static Int64 NextThreadId;
		
		/// <summary>
		/// Created at most once, so a repeated Start never spawns a second thread.
		/// </summary>
		private System.Threading.Thread workerThread;

		protected override bool StartWorker() {
			if ( null == workerThread ) {
				var pool = Owner() as WorkerPool;
				
				// The owner must be a WorkerPool that also casts to ObjectPool<ThreadTask>. The
				// thread runs the pool's Bind with this task as its argument.
				workerThread = new System.Threading.Thread( ((ObjectPool<ThreadTask>)pool).Bind )
				{
				    // A background thread does not keep the process alive.
				    IsBackground = true, 
                    Priority = pool.Priority, 
		            Name     = pool.GetTitle() + Text2.Messages2.St() + System.Threading.Interlocked.Increment( ref NextThreadId )
				};
				
			    workerThread.Start( this );
			}

			return true;
		}
		
		protected override bool IsReady() {
		    return true;
		}

		protected override bool AcceptsTarget(IDeliverable candidate) {
			return true;
		}

		/// <summary>
		/// This hides the base Target() instead of overriding it; a call through a WorkItemBase
		/// reference still returns the bound target.
		/// </summary>
		internal new void Target() {
			if ( null != workerThread && workerThread.IsAlive ) {
				workerThread.Abort();
			}
		}
	}
}
