using System;
using System.Collections.Generic;
using System.Threading;

using Commands;
using Text2;

namespace Sessions
{
	/// <summary>
	/// Schedule and Unschedule only stage changes under their own locks. Write applies them before
	/// iterating, so the active list never changes during a tick.
	/// </summary>
	public sealed class CallbackScheduler : IScalarSink
	{
		#region fields

		private const float DefaultDelay = 0.0f;

		private readonly List<CallbackScheduler.ScheduledCallback> active = new List<ScheduledCallback> ();

		private readonly List<CallbackScheduler.ScheduledCallback> pendingAdds = new List<ScheduledCallback> ();

		private readonly List<CallbackScheduler.TickHandler> pendingRemovals = new List<TickHandler> ();

		private readonly object addLock = new object ();

		private readonly object removeLock = new object ();

		/// <summary>
		/// Read with Interlocked so Write can skip both locks when nothing is staged; a 64-bit read
		/// is not atomic on 32-bit without it.
		/// </summary>
		private long pendingAddCount;

		private long pendingRemoveCount;

		#endregion

		#region Delegates

		/// <summary>
		/// Callback invoked with the elapsed time.
		/// </summary>
		public delegate void TickHandler (float deltaTime);

		#endregion

		#region API

		/// <summary>
		/// Register the specified delegate to run on every tick.
		/// </summary>
		/// <param name="handler">Delegate</param>
		public void Schedule (CallbackScheduler.TickHandler handler)
		{
			// Interval 0 and unlimited repeats: the handler runs on every tick until unscheduled.
			this.Schedule (handler, 0.0f, 0.0f, 0);
		}

		/// <summary>
		/// Register the specified delegate to run once after the delay.
		/// </summary>
		/// <param name="handler">Delegate</param>
		/// <param name="delay">Delay</param>
		public void Schedule (CallbackScheduler.TickHandler handler, float delay = 0.0f)
		{
			// Runs once. With interval 0 the entry starts at minus the delay. Delay 2 with ticks
			// of 0.5 fires on the fourth tick.
			this.Schedule (handler, 0.0f, delay, 1);
		}

		/// <summary>
		/// Register the specified delegate.
		/// Safe to call this from within a worker or on a seperate thread
		/// </summary>
		/// <param name="handler">Delegate</param>
		/// <param name="interval">Interval</param>
		/// <param name="delay">Delay</param>
		/// <param name="repeatCount">Number of runs, 0 for unlimited</param>
		public void Schedule (CallbackScheduler.TickHandler handler, float interval, float delay = 0.0f, int repeatCount = 0)
		{
			if (null == handler) {
				throw new ArgumentNullException (Messages2.TB ());
			}

			lock (addLock) {
				var entry = new ScheduledCallback {
					callback = handler,
					interval = interval,
					repeatCount = repeatCount
				};
				// Starting at interval minus delay makes the first run come after the delay, not a
				// full interval. Interval 5 and delay 1 start at 4, so it fires after 1, then
				// every 5.
				entry.elapsed += entry.interval - delay;
				pendingAdds.Add (entry);
				++pendingAddCount;
			}
		}

		/// <summary>
		/// Unregister the specified delegate.
		/// Safe to call this from within a worker or on a seperate thread
		/// </summary>
		/// <param name="handler">Delegate</param>
		public void Unschedule (CallbackScheduler.TickHandler handler)
		{
			//// if delegate is null return without doing any work
			if (null != handler) {
				lock (removeLock) {
					// Removal matches by delegate equality, so every entry holding this handler
					// goes on the next Write.
					pendingRemovals.Add (handler);
					++pendingRemoveCount;
				}
				lock (addLock) {
					pendingAdds.RemoveAll (entry => entry.callback == handler);
					pendingAddCount = pendingAdds.Count;
				}
			}
		}

		#endregion

		#region Types

		private sealed class ScheduledCallback
		{
			public float elapsed;

			public float interval;

			public int repeatCount;

			public TickHandler callback;
		}

		#endregion

		#region Methods

		public void Write (float deltaTime)
		{
			// Staged changes must be applied before the foreach, because changing the list during
			// it would throw.
			this.ApplyPending ();

			foreach (var entry in this.active) {
				entry.elapsed += deltaTime;
				if (entry.elapsed >= entry.interval) {
					// Subtracting keeps the leftover time. Even if several intervals passed, the
					// handler runs only once per tick.
					entry.elapsed -= entry.interval;
					entry.callback (deltaTime);
					// A repeat count of 0 means unlimited. The last run only stages removal, and
					// the entry leaves on the next Write.
					if (0 < entry.repeatCount) {
						if (0 == --entry.repeatCount) {
							this.Unschedule (entry.callback);
						}
					}
				}
			}
		}

		private void ApplyPending ()
		{
			// first process unregistration deltas
			if (0L < Interlocked.Read (ref this.pendingRemoveCount)) {
				lock (this.removeLock) {
					foreach (var handler in this.pendingRemovals) {
						this.active.RemoveAll (entry => entry.callback == handler);
					}
					this.pendingRemovals.Clear ();
					this.pendingRemoveCount = 0L;
				}
			}

			// then registration deltas
			if (0L < Interlocked.Read (ref this.pendingAddCount)) {
				lock (this.addLock) {
					foreach (var delegateInfo in this.pendingAdds) {
						this.active.Add (delegateInfo);
					}
					this.pendingAdds.Clear ();
					this.pendingAddCount = 0L;
				}
			}
		}

		#endregion
	}
}
