using System;
using System.Collections.Generic;
using System.Threading;
using Algorithms;
using App.Core;
using App.Threading;
using Logging;
using Text2;
#pragma warning disable 1591
namespace App.Threading {
	/// <summary>
	/// Dynamic pool of workers. Work requests are queued and handed to pooled workers once they are free. Workers are added while the pool
	/// is below its minimum or every worker is busy, and released once the queue is empty or the pool holds more than its maximum.
	/// Disposing of this object cancels every worker and clears the queue.
	/// </summary>
	/// <typeparam name="T">Worker type created by the pool.</typeparam>
	public abstract class ObjectPool<T> : IRecordSource, IDisposable where T : App.Core.WorkItemBase, new() {
		/// <summary>
		/// Contains and ContainsAll throw InvalidOperationException once this many requests are
		/// waiting; they never block.
		/// </summary>
		private const int MAX_QUEUED = 100000;//max amount of work queued but not yet handed to a worker
		private const int INITIAL_QUEUE = 128;//init queue size
		protected long liveCount;
		private Action onDrained;
		public abstract void SignalWorker();
		public abstract void Bind(object state);
		/// <summary>
		/// add function that is prompted when the pool is reset
		/// </summary>
		/// <param name="handler"></param>
		protected void AddDrainedHandler(Action handler) {
			this.onDrained+=handler;
		}
		/// <summary>
		/// remove function that is prompted when the pool is reset
		/// </summary>
		/// <param name="handler"></param>
		protected void RemoveDrainedHandler(Action handler) {
			this.onDrained-=handler;
		}
		protected readonly object workerLock = new object();
		protected readonly object itemsLock = new object();
		/// <summary>
		/// Guarded by itemsLock, while pending is guarded by queueLock.
		/// </summary>
		protected readonly ItemBuffer<App.Core.WorkItemBase> items = new ItemBuffer<App.Core.WorkItemBase>();
		protected readonly object queueLock = new object();
		protected Queue<IDeliverable> pending = new Queue<IDeliverable>(INITIAL_QUEUE);
		/// <summary>
		/// Volatile because Contains and ContainsAll read it without taking a lock.
		/// </summary>
		protected volatile bool accepting = true;
		protected bool enabled = true;
		protected ushort MaxItems = 25;
		protected ushort MinItems = 10;
		public ObjectPool(ushort min, ushort max) {
			this.SetRange(min, max);
		}
		public string GetTitle() {
			return this.GetType().ToString();
		}
		/// <summary>
		/// Ratio of queued work requests to pooled workers.
		/// </summary>
		/// <returns></returns>
	    public float GetLabel() {
	        float pr;
            lock (queueLock) {
				if (items.Count > 0) {
					// For example, 30 queued requests and 10 workers give 3.0; with no workers the
					// ratio is 0 rather than a division by zero.
					pr = (float)this.pending.Count/(float)this.items.Count;
				} else {
					pr = 0;
	            }
	        }
	        return pr;
	    }
		/// <summary>
		/// This Method is for requesting the pool to process a work request at a later time.
		/// </summary>
		/// <param name="tw">The work request.</param>
		/// <returns>Success is defined as adding work to be done within the queue.</returns>
	    public bool Contains(IDeliverable tw){
		    if (accepting==false) {//requests are refused once the pool stopped accepting
				return false;
		    }
		    if (tw==null) {
				throw new System.ArgumentNullException(Messages2.dp());
		    }
		    lock (queueLock) {
				if (pending.Count >= MAX_QUEUED) {
					throw new System.InvalidOperationException(Messages2.SU());
				}
				pending.Enqueue(tw);
			}
			// Called after queueLock is released, because ManagePool takes itemsLock and this
			// method never holds both locks at once.
			this.ManagePool();
		    return true;
	    }
		/// <summary>
		/// This Method is for requesting the pool to process several work requests at a later time.
		/// </summary>
		/// <param name="col">The work requests.</param>
		/// <returns>Success is defined as adding work to be done within the queue.</returns>
		public bool ContainsAll(IEnumerable<IDeliverable> col){
			if (accepting==false) {//requests are refused once the pool stopped accepting
				return false;
			}
			lock (queueLock) {
				// The whole collection is enqueued under one lock. If the cap is hit partway, the
				// requests already enqueued stay queued and the exception propagates.
				foreach (var tw in col) {
					if (pending.Count >= MAX_QUEUED) {
						throw new System.InvalidOperationException(Messages2.SU());
					}
					pending.Enqueue(tw);	
				}
			}
			this.ManagePool();
			return true;
		}
		/// <summary>
		/// Overridable request for the pool to process a work request at a later time.
		/// </summary>
		/// <param name="tw">The work request.</param>
		/// <returns>Success is defined as adding work to be done within the queue.</returns>
		public virtual bool Remove(IDeliverable tw) {
			return this.Contains(tw);
		}
		/// <summary>
		/// Removes every queued occurrence of the work request.
		/// </summary>
		/// <param name="tw"></param>
		public bool Add(IDeliverable tw){
			Queue<IDeliverable> aux;
			lock (queueLock) {
				aux=pending;
				// The Queue constructor copies the filtered sequence inside the lock, so the new
				// queue is complete before other threads can see it.
				pending = new Queue<IDeliverable>(Enumerables.H<IDeliverable>(aux, twFind=>twFind != tw));
			}
			return true;
		}
		/// <summary>
		/// Removes all work on the current queue, this causes a loss of any current work requested, but not started.
		/// </summary>
		public void Flush(){
		    lock (queueLock) {
				pending.Clear();
	        }
	    }
		/// <summary>
		/// Disables the pool and pauses every worker.
		/// </summary>
		public void Open(){
		    // The flag is cleared before the workers are paused. ManagePool still runs afterwards
		    // and can create workers.
		    enabled = false;
			lock (itemsLock) {
				foreach (App.Core.WorkItemBase worker in this.items) {
					worker.Pause();
				}
			}
	        this.ManagePool();
	    }
		/// <summary>
		/// Enables the pool and resumes every worker.
		/// </summary>
		public void Close(){
	        enabled = true;
			lock (itemsLock) {
				foreach (App.Core.WorkItemBase worker in this.items) {
		            worker.Resume();
		        }
			}
		}
		/// <summary>
		/// Disables the pool again if it is enabled.
		/// </summary>
		public void Refresh(){
			if (enabled) {
				this.Open();
			}
		}
		/// <summary>
		/// Sets new min and max amount of workers; the pool only accepts requests while max is greater than zero.
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
	    public void	SetRange(ushort min, ushort max){
		    if (max < min) {
			    throw new ArgumentException(Messages2.Su());
			}
			MinItems=min;
			MaxItems = max;
			// A max of 0 forces min to 0 too and makes Contains return false from then on.
			accepting = 0 < MaxItems;
		}
		/// <summary>
		/// Cancels every worker, then prompts the registered handlers.
		/// </summary>
		public void Reset(){
		    lock (itemsLock) {
				foreach (App.Core.WorkItemBase worker in this.items) {
					worker.Cancel();
		        }		
	        }
	        // The handlers run after itemsLock is released.
	        if (this.onDrained!=null) {
				this.onDrained();
			}
		}
		/// <summary>
		/// Overridable Dispose handler. Stops accepting requests, cancels the workers and clears the queue.
		/// </summary>
		public virtual void Dispose() {
			// Order matters: accepting stops first so nothing new is queued while workers are
			// cancelled, and Flush runs last to clear whatever is left.
			this.accepting = false;
			this.Reset();
			this.Flush();
		}
		#region internal
		/// <summary>
		/// Creates a worker to be used by the pool.
		/// </summary>
		private App.Core.WorkItemBase CreateWorker() {
            App.Core.WorkItemBase worker = new T();
			// When Start fails the worker is cancelled and null is returned, so every caller
			// receives a possibly null worker.
			if (worker.Start(this)) {//if it succeed start,set callback and return it
                worker.Subscribe(new Action<App.Core.WorkItemBase>(this.OnWorkerDone));
			} else {
				Log.Error(Messages2.SV(),Messages2.Sv());
				worker.Cancel();
				worker = null;
            }
            return worker;
		}

		private void OnWorkerDone(App.Core.WorkItemBase worker) {
			// liveCount counts workers currently holding a request. TryDispatch increments it and
			// this method decrements it.
			long remaining = Interlocked.Decrement(ref this.liveCount);
			bool clear;
			lock (queueLock) {
				// For example, with MinItems 10 a worker is released when the queue is empty and
				// 10 or more others are still live; with 9 it is kept.
				clear = ((this.pending.Count==0)&& !(remaining<(long)this.MinItems));
			}
			bool persist = (this.liveCount>this.MaxItems);
			if (clear||persist) {//if the worker is "done" or there are more workers than the maximum amount allowed, remove it from the container.
		        lock (itemsLock) {
					this.items.Remove(worker);
				}
	            worker.Cancel();
	        }
		}
		
		private void ManagePool() {//keeps at least the minimum amount of workers, and adds one when every worker is busy.
		    long tq = Interlocked.Read(ref this.liveCount);
			int count;
			lock (itemsLock) {
				// The pool is first filled up to MinItems. One more worker is added only when
				// every pooled worker is busy (liveCount equals the count) and the pool is below
				// MaxItems.
				for (count = this.items.Count;count < this.MinItems;count++ ) {
					this.items.Add(this.CreateWorker());
				}
				if (tq == this.items.Count&&this.items.Count<this.MaxItems) {
	                this.items.Add(CreateWorker());
				}
			}
			// Signalled after itemsLock is released, so woken threads do not contend for it here.
			this.SignalWorker();
		}
		/// <summary>
		/// Tries to hand the next request from the queue to the worker. Returns false if it cannot.
		/// </summary>
		/// <param name="worker"></param>
		/// <returns></returns>
		protected bool TryDispatch(App.Core.WorkItemBase worker){
			IDeliverable twbf=null;
			if(0<pending.Count){
				twbf=pending.Peek();
				// A head request whose GetSource() is false is dropped without being dispatched. Only
				// one head is examined per call.
				if(!twbf.GetSource()) {
					pending.Dequeue();
					return false;
				}
				// If Bind fails, the request stays at the head for the next attempt.
				if (worker!=null&&worker.Bind(twbf)) {
					pending.Dequeue();
					Interlocked.Increment(ref liveCount);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Requeues the worker's current request when it is text based, then finishes the worker.
		/// </summary>
		/// <param name="worker"></param>
		protected void HandleItem(App.Core.WorkItemBase worker) {
			if (worker==null) {
				throw new System.ArgumentNullException(Messages2.SW());
			}
			// Returns without Finish when there is no target, or when the target is binary and
			// GetSource() is true.
			if (worker.Target()==null||worker.Target().GetSource()&&DataKind.Binary==worker.Target().GetLength()) {
				return;
			}
			if (DataKind.Text==worker.Target().GetLength()&&worker.Target().GetSource()) {
				// Remove calls Contains, so this re-enqueues the request. It returns false once
				// the pool stops accepting, and throws at MAX_QUEUED.
				this.Remove(worker.Target());
			}
			worker.Finish();
		}
		#endregion
	}
}
namespace App.Core {
	public class WorkerPool : ObjectPool<ThreadTask> {
		protected internal readonly System.Threading.ThreadPriority Priority;
		protected internal int IdleSleepMs;//thread sleep time, in milliseconds, between passes.
		/// <summary>
		/// base(1,1) limits this pool to exactly one worker.
		/// </summary>
		public WorkerPool(int delay = 0, System.Threading.ThreadPriority tp = System.Threading.ThreadPriority.BelowNormal):base(1,1) {
			this.IdleSleepMs = delay;
			this.Priority = tp;
			// Registered so that Reset wakes waiting threads. Dispose removes it before
			// base.Dispose, so the Reset inside Dispose does not signal.
			this.AddDrainedHandler(this.SignalWorker);
		}
		public override void Dispose() {
			this.RemoveDrainedHandler(this.SignalWorker);
			base.Dispose();
		}
		/// <summary>
		/// wakes all threads.
		/// </summary>
		public override void SignalWorker() {
			// WakeEvent is static, so this wakes the threads of every WorkerPool. The
			// ManualResetEvent stays signalled after Set because nothing here resets it.
			WakeEvent.Set();
		}
		/// <summary>
		/// Runs the worker loop.
		/// </summary>
		/// <param name="twi"></param>
		public override void Bind(object twi) {
			ThreadTask thr = (ThreadTask)twi;
			// The loop has no exit condition of its own.
			while(true){
				// workerLock lets only one thread check ShouldWait and wait at a time.
				lock (workerLock) {
					while (this.ShouldWait(thr)) {
						WakeEvent.WaitOne();
					}
				}
				lock (queueLock) {
					this.TryDispatch(thr);
				}
				if (((WorkItemBase)thr).Target()!=null) {
					this.ProcessItem(thr);
					this.HandleItem(thr);	
				}
			}
		}
		protected virtual void ProcessItem(WorkItemBase thr) {
			do {
				thr.Target().Execute();
			}while (thr.Target().GetSource()&&DataKind.Binary==thr.Target().GetLength()&&this.Backoff());
		}
		protected bool ShouldWait(ThreadTask thr) {
			WaitResult status = thr.State();
			// Done stops the wait and Waiting keeps it. Any other state waits only while the queue
			// is empty.
			if (WaitResult.Done==status) {
				thr.Target();
				return false;
			} else if (WaitResult.Waiting==status) {
				return true;
			}
			bool val;
			lock (queueLock) {
				val = (0==pending.Count);
			}
			return val;
		}
		protected bool Backoff() {
			// With IdleSleepMs 0, Thread.Sleep(0) only yields the rest of the time slice.
			System.Threading.Thread.Sleep(IdleSleepMs);//pause between passes so the loop does not hog the locks
			return true;
		}
		/// <summary>
		/// Static wake handler to the worker threads.
		/// </summary>
		protected static System.Threading.EventWaitHandle WakeEvent = new System.Threading.ManualResetEvent(true);
	}
}
