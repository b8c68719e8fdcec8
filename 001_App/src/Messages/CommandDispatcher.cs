namespace Messages
{
	using System;
	using System.Threading;
	using App.Scenery;
	using Archive;
	using Configuration;
	using Text2;

	/// <summary>
	/// Builds up a pending count and, once it reaches Threshold, sends MX work from a background
	/// worker thread.
	/// </summary>
	internal sealed class CommandDispatcher
	{
		internal volatile bool IsOpen;
		private readonly ItemTracker tracker;
		private readonly Notifier notifier;
		private Thread worker;
		private volatile bool stopping;
		private volatile bool reportedClosed;
		private readonly EventWaitHandle signal = new AutoResetEvent(false);
		private readonly object stateLock = new object();
		private readonly object countLock = new object();
		/// <summary>
		/// A background send fires once PendingCount reaches this value; ConsumeIfFull then clears
		/// it to zero.
		/// </summary>
		private const Int32 Threshold = 16384;
		private Int32 pendingCount = 0;

		internal Int32 PendingCount
		{
			get { return pendingCount; }
			private set { pendingCount = value; }
		}

		public CommandDispatcher(ItemTracker platform, Notifier device)
		{
			this.tracker = platform;
			this.notifier = device;
		}

		internal void Start()
		{
			stopping = false;
			worker = new Thread(Run);
			worker.Name = Messages2.eW();
			worker.Priority = ThreadPriority.BelowNormal;
			worker.IsBackground = false;
			worker.Start();
		}

		internal void Stop()
		{
			lock (stateLock)
			{
				// Stop runs once; a second call returns here without flushing or aborting again.
				if (stopping)
					return;
				stopping = true;
			}
			// Flushes a batch that has already reached the threshold before the worker is
			// interrupted (the runtime has no Thread.Abort).
			if (IsFull())
				SendAsync(SendStatus.MX);
			if (worker != null)
				worker.Interrupt();
		}

		internal void Wake()
		{
			signal.Set();
		}

		private void Run()
		{
			// The interrupt from Stop ends the loop quietly; any other error ends the worker and is
			// logged as fatal.
			try {
				while (true) {
					lock (stateLock) {
						if (stopping)
							break;
					}
					// The worker sleeps until Wake is called; Accumulate does not signal, so
					// callers must Wake after adding.
					while (!ConsumeIfFull())
						signal.WaitOne();
					SendAsync(SendStatus.MX);
				}
			}
			catch (ThreadInterruptedException) {}
			catch (Exception exn)
			{
				Log.Fatal(Messages2.ew(), exn);
			}
		}

		internal void Accumulate(NotifyKind bytes)
		{
			lock (countLock)
			{
				try {
					// If the addition overflows, the count is pinned to 32769, which is still at
					// least 16384, so the next check still sends.
					PendingCount = checked(PendingCount + (Int32)bytes);
				}
				catch (OverflowException)
				{
					PendingCount = 32769;
				}
			}
		}

		internal void ResetCount()
		{
			lock (countLock)
				PendingCount = 0;
			// The count is cleared first, then both priorities are sent synchronously, MX before
			// MY.
			SendSync(SendStatus.MX);
			SendSync(SendStatus.MY);
		}

		private Boolean ConsumeIfFull()
		{
			Boolean value;
			lock (countLock)
			{
				value = PendingCount >= Threshold;
				if (value)
					PendingCount = 0;
			}
			return value;
		}

		private Boolean IsFull()
		{
			Boolean value;
			lock (countLock)
			{
				value = PendingCount >= Threshold;
			}
			return value;
		}

		internal void SendSync(SendStatus priority)
		{
			if (tracker == null)
				return;
			if (!IsOpen)
			{
				// Only the first send skipped while closed is logged; this class never clears
				// reportedClosed.
				if (!reportedClosed)
				{
					Log.Error(Messages2.eX(), Messages2.ex());
					reportedClosed = true;
				}
				return;
			}
			try {
				// IsMuted and IsPlaying in finally bracket tracker use, so they stay paired even
				// when the send throws.
				tracker.IsMuted();
				HandleResult(notifier.Current().ProcessRequest(priority, tracker.GetClip()));
			}
			finally
			{
				tracker.IsPlaying();
			}
		}

		internal void SendAsync(SendStatus priority)
		{
			if (tracker == null)
				return;
			if (!IsOpen)
			{
				if (!reportedClosed)
				{
					Log.Error(Messages2.eX(), Messages2.ex());
					reportedClosed = true;
				}
				return;
			}
			try {
				tracker.IsMuted();
				// The queued notice goes out first; if queueing throws, an mA notice follows and
				// the exception is rethrown.
				notifier.NotifyQueued(MigrationState.MZ, priority, null);
				ThreadPool.QueueUserWorkItem(ProcessSend, notifier.Current().CreateRequest(priority, tracker.GetClip(), new Action<OperationResult>(HandleResult)));
			}
			catch
			{
				notifier.NotifyQueued(MigrationState.mA, priority, null);
				throw;
			}
			finally
			{
				tracker.IsPlaying();
			}
		}

		private void ProcessSend(Object o)
		{
			SessionState context = o as SessionState;
			OperationResult request = notifier.Current().ExecuteRequest(context);
			// Runs on a pool thread; the Mz notice is sent after the operation and before the
			// callback.
			notifier.NotifyQueued(MigrationState.Mz, context.Owner, null);
			if (context.Callback != null)
				context.Callback.Invoke(request);
		}

		private void HandleResult(OperationResult request)
		{
			// Any non-default severity reports the first queued exception; the default severity
			// reports null.
			if (request.GetSeverity() != default(OperationResult.SeverityLevel))
				notifier.NotifyFailed(request, request.GetExceptions().Peek());
			else notifier.NotifyFailed(request, null);
		}

		internal void QueueDelivery(SendStatus priority, SendStatus fallback)
		{
			if (tracker == null)
				return;
			try
			{
				tracker.IsMuted();
				notifier.NotifyStarted(MigrationState.MZ);
				ThreadPool.QueueUserWorkItem(Deliver, notifier.Current().CreateRoute(priority, fallback));
			}
			catch
			{
				notifier.NotifyStarted(MigrationState.mA);
				throw;
			}
			finally
			{
				tracker.IsPlaying();
			}
		}

		private void Deliver(Object o)
		{
			RoutingTable context = o as RoutingTable;
			OperationResult request = notifier.Current().CopyBetween(context.Primary(), context.Secondary(), new string[0]);
			// An Error result throws on the pool thread, so Mz and NotifyCompleted are not sent
			// for it.
			if (request.GetSeverity() == OperationResult.SeverityLevel.Error)
				throw request.GetExceptions().Peek();
			notifier.NotifyStarted(MigrationState.Mz);
			notifier.NotifyCompleted();
		}
	}
}
