using System;
using System.Collections.Generic;
using System.Linq;

using App.Actions;
using App.Scenery;
using Archive;
using Commands;
using Configuration;
using Core;
using Handlers;
using Logging;
using Messages;

namespace Sessions
{
	/// <summary>
	/// Purchase observer
	/// </summary>
	public sealed class PurchaseTracker : CacheBase, IDisposable
	{
		#region Fields

		/// <summary>
		/// Event broker
		/// </summary>
		private readonly Host host;

		/// <summary>
		/// Purchase trackers
		/// </summary>
		private readonly ICollection<IMessageSink> trackers;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PurchaseTracker"/> class.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="purchaseTrackers">Purchase trackers.</param>
		public PurchaseTracker (Host host, params IMessageSink[] purchaseTrackers)
		{
			// Keeps the host so Dispose can undo the subscription made below.
			this.host = host;
			// Null entries are dropped here, so the loop in Track never meets a null tracker.
			this.trackers = purchaseTrackers.Where (d => null != d).ToList ();

			this.host.Events ().Subscribe (EventKey<StatusMessage>.Key, new StatusHandler (this));
		}

		#endregion

		#region Destructors

		/// <summary>
		/// Releases all resource used by the <see cref="PurchaseTracker"/> object.
		/// </summary>
		public void Dispose ()
		{
			// Removes the status subscription added in the constructor, by the same key.
			this.host.Events ().Unsubscribe (EventKey<StatusMessage>.Key);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Set internal use.
		/// </summary>
		/// <param name="options">Purchase Message</param>
		/// <param name="level">Level.</param>
		internal void Track (SyncOptions options, long level)
		{
			if (null == options) {
				throw new ArgumentNullException ("o");
			}

			// Any exception from a tracker, a service lookup or the publish is swallowed, so only
			// the null check can make Track throw.
			try {
				// Stays empty when no Channel service is registered; an empty name is still
				// written, only a null one is skipped.
				var channelName = string.Empty;
				if (this.host.Services ().Has<Channel> ()) {
					channelName = this.host.Services ().Get<Channel> ().Name ();
				}

				/// Populate and track purchases
				foreach (var tracker in this.trackers) {
					// Read-only options reach only open trackers; writable options reach every
					// tracker.
					if (!options.IsReadOnly || tracker.IsOpen) {
						if (null != channelName) {
							((IValueSink)tracker).WriteText (channelName);
						}

						((IValueSink)tracker).WriteNumber (level);
						// The remote path is tried first; the client id is tried only if the path
						// is refused, so each tracker gets at most one Deliver.
						if (tracker.Accept (options.RemotePath)) {
							/// Verified Purchase
							tracker.Deliver (options.AccessToken, options.RemotePath, options.MaxBytes, options.Endpoint, options.Scope);
						} else if (tracker.Accept (options.ClientId)) {
							/// Verified Subscription
							tracker.Deliver (options.AccessToken, options.ClientId, options.MinBytes, options.Endpoint, options.Scope);
						}
					}
				}

				/// Dispatch Metrics
				if (this.host.Events ().HasSubscribers (EventKey<SelectionMessage>.Key) && !options.IsReadOnly) {
					// Sent only when something listens for SelectionMessage and the options are
					// writable. Byte counts become millions: MinBytes 2,500,000 gives Revision
					// 2.5.
					var update = new PackageUpdateEvent {
						Package = options.AccessToken,
						ObjectId = options.ClientSecret,
						Revision = (float)options.MinBytes / 1e6f,
						Current = options.ClientId,
						RemoteRevision = (float)options.MaxBytes / 1e6f,
						RemoteCurrent = options.RemotePath,
						Level = level
					};

					this.host.Events ().Publish (new SelectionMessage{ Selection = update });
				}
			} catch {
			}
		}

		#endregion
	}
}
