namespace Sessions {
	using System;
	using System.Collections.Generic;
	using App.Actions;
	using Logging;
	using Commands;
	using Core;
	using Messages;
	using Configuration;
	using Handlers;

	/// <summary>
	/// Service layer accessor object. This object is exposed via the
	/// use case service provider and allows access to services requiring
	/// use case provider registration. This object thereby functions
	/// as a bridge between the use cases memory cache and the services
	/// layer.
	/// </summary>
	public sealed class CommandQueue : CacheBase, IDisposable {
		#region Private Member Variables

		/// <summary>
		/// The head is the running or next command; only Dequeue removes it.
		/// </summary>
		private readonly LinkedList<DZ> _pending = new LinkedList<DZ>();
		private readonly Host _dispatcher;
		private readonly CallbackScheduler _scheduler;
		/// <summary>
		/// Volatile because OnCommandDone clears it outside the lock.
		/// </summary>
		private volatile bool _busy;
		private ItemLookup _currentClient;

		#endregion

		#region Query Service Code Methods

		/// <summary>
		/// Sets up the repository for use.
		/// </summary>
		/// <param name="dispatcher">Dispatcher.</param>
		/// <param name="repository">Repository.</param>
		/// <param name="core">Services connection.</param>
		/// <param name="worker">Worker threads to create.</param>
		public CommandQueue(Host dispatcher, CallbackScheduler repository, PlaceholderRecord core, IList<IPlayerController> worker) {
			this._dispatcher = dispatcher;
			this._scheduler = repository;
			this._scheduler.Schedule(this.h_ServiceWorkerUpdate);
			this.SetCurrentClient(new ItemLookup(core, worker));

			//  register use case
			this._dispatcher.a().A(this.GetCurrentClient());

			//  register use cases
			this._dispatcher.A().A(EventKey<CallbackMessage>.BCc, new CallbackHandler(this));
			this._dispatcher.A().A(EventKey<Core.ConnectMessage>.BCc, new ConnectHandler2(this));

			// core events
			this._dispatcher.A().A(EventKey<LinkRequestMessage>.BCc, new LinkRequestHandler(this));
			this._dispatcher.A().A(EventKey<ConflictMessage>.BCc, new ConflictHandler(this));
			this._dispatcher.A().A(EventKey<SyncRequestMessage>.BCc, new SyncRequestHandler(this));
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Releases all resources used by this service.
		/// </summary>
		public void Dispose() {
			this._dispatcher.A().A(new string[] {
				EventKey<CallbackMessage>.BCc,
				EventKey<Core.ConnectMessage>.BCc,
				EventKey<LinkRequestMessage>.BCc,
				EventKey<ConflictMessage>.BCc,
				EventKey<SyncRequestMessage>.BCc
			});
			this._scheduler.Unschedule(this.h_ServiceWorkerUpdate);
			this._dispatcher.a().a<ItemLookup>();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Gets the lookup of the service workers.
		/// </summary>
		/// <returns>The service worker lookup.</returns>
		internal ItemLookup GetCurrentClient() {
			return this._currentClient;
		}

		private void SetCurrentClient(ItemLookup value) {
			this._currentClient = value;
		}

		/// <summary>
		/// Dispatch an event to service dispatchers.
		/// </summary>
		/// <param name="args">Dispatchable event being sent from the use case to the service layer.</param>
		internal void Enqueue(DZ args) {
			lock (this._pending) {
				this._pending.AddLast(args);
			}
		}
		/// <summary>
		/// Used to indicate that execution of a service worker has completed.
		/// </summary>
		/// <param name="error">Error.</param>
		internal void Dequeue(Severity error) {
			lock(this._pending) {
				// RemoveFirst throws on an empty list, so each started command must dequeue
				// exactly once.
				this._pending.RemoveFirst();
				this._busy = false;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Core update method to dispatch events and service workers to the service layer.
		/// </summary>
		/// <param name="p">P.</param>
		private void h_ServiceWorkerUpdate(float p) {
			DZ eventXact;
			IPlayerController worker;

			lock (this._pending) {
				// One command at a time: nothing starts while _busy is set.
				if (0 < this._pending.Count && !this._busy) {
					this._busy = true;

					eventXact = this._pending.First.Value;
					try {
						worker = this.GetCurrentClient().FindProvider(eventXact.GetKey());
					}
					catch (NotSupportedException) {
						worker = null;
					}

					//  Fail if there was no response from the requested service
					if (worker == null) {
						this._pending.RemoveFirst();
						this._busy = false;
						return;
					}

					// Pause() is always called. When it returns false and ShouldProcess agrees,
					// the command waits for OnCommandDone instead of running now.
					if (!worker.Pause() && eventXact.ShouldProcess(worker)) {
						worker.Subscribe(this.OnCommandDone);
					}
					else {
						try {
							eventXact.Run(this, worker);
						}
						catch {
							// The failed command stays at the head and is tried again on the next
							// tick.
							this._busy = false;
							throw;
						}
					}
				}
			}
		}

		/// <summary>
		/// Processes the post-flight transaction checks for entry in the completed state.
		/// </summary>
		/// <param name="x">X.</param>
		/// <param name="e">E.</param>
		internal void OnCommandDone(Severity x, string e) {
			// Any severity other than of completes the head command. For of, only _busy is
			// cleared, so the same head is tried again on the next tick.
			if (Severity.of != x) {
				lock (this._pending) {
					this._pending.First.Value.Complete(this);
				}
			}
			else {
				this._busy = false;
			}
		}
		#endregion
	}
}
