using System;
using System.Collections.Generic;
using System.Threading;
using Sessions;
using Text2;

namespace Core
{
	/// <summary>
	/// Each worker is a thread that ticks one scheduler and then sleeps. Workers are kept by name
	/// so they can be aborted.
	/// </summary>
	public static class BackgroundWorkers
	{
		#region fields

		private static readonly Dictionary<string, Thread> workers = new Dictionary<string, Thread> ();

		private static object workersLock = new object ();

		/// <summary>
		/// Passed to every tick as its delta, whatever time really passed. At 100 ms sleeps and
		/// scale 1, an interval of 10 is about ten ticks.
		/// </summary>
		private static float timeScale = 1.0f;

		#endregion

		#region struct

		private struct WorkerState
		{
			public CallbackScheduler scheduler;

			public int intervalMs;
		}

		#endregion

		#region API

		/// <summary>
		/// Sets the multiplier.
		/// </summary>
		/// <param name="scale">Multiplier.</param>
		public static void SetTimeScale (float scale)
		{
			//// change the signal data for ticketing thread
			Interlocked.Exchange (ref timeScale, scale);
		}

		/// <summary>
		/// Start the specified process.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="scheduler">Scheduler.</param>
		/// <param name="intervalMs">Interval in milliseconds.</param>
		public static void StartWorker (string name, CallbackScheduler scheduler, int intervalMs)
		{
			// The sleep interval must be positive.
			if (0 >= intervalMs) {
				throw new ArgumentException (Messages2.eY ());
			}

			if (null == scheduler) {
				throw new ArgumentNullException (Messages2.ey ());
			}

			var state = new WorkerState{ intervalMs = intervalMs, scheduler = scheduler };
			var thread = new Thread (new ParameterizedThreadStart (BackgroundWorkers.RunWorker));
			lock (workersLock) {
				// Names must be unique; Dictionary.Add throws on a duplicate, before the thread runs.
				workers.Add (name, thread);
			}
			thread.Start (state);
		}

		/// <summary>
		/// Stop the specified process.
		/// </summary>
		/// <param name="name">Name.</param>
		public static void StopWorker (string name)
		{
			lock (workersLock) {
				if (workers.ContainsKey (name)) {
					// Abort raises ThreadAbortException inside the worker loop. An unknown name is
					// ignored.
					workers [name].Abort ();
					workers.Remove (name);
				}
			}
		}

		/// <summary>
		/// Stop all processes.
		/// </summary>
		public static void StopAll ()
		{
			lock (workersLock) {
				foreach (var worker in workers) {
					worker.Value.Abort ();
				}
				workers.Clear ();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Ticketing bootstrap thread.
		/// </summary>
		/// <param name="state">State.</param>
		private static void RunWorker (object state)
		{
			var worker = (WorkerState)state;

			// The loop has no exit of its own; only Abort ends it.
			while (true) {
				worker.scheduler.Write (timeScale);

				Thread.Sleep (worker.intervalMs);
			}
		}

		#endregion
	}
}
