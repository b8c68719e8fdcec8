namespace Core {
	using System;
	using System.Runtime.Serialization;
	using Configuration;
	using Algorithms;
	/// <summary>
	/// Exception that is thrown when a service cannot be found for retrieval.
	/// </summary>
	public sealed class ClientException : Exception {
		#region Constructors
		public ClientException(string message) : base(message) { }
		public ClientException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// Used for runtime deserialization; private is enough because the class is sealed.
		/// </summary>
		private ClientException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion
	}
}
namespace Core {
	using Logging;
	using Archive;
	/// <summary>
	/// Message carrying a status update and its timestamp.
	/// </summary>
	public sealed class StatusMessage : MessageBase<StatusMessage> {
		public SyncOptions status;
		public long timestamp;

		public StatusMessage() {
		}
	}
}
namespace Handlers {
	using System;
	using Core;
	using Configuration;
	using Sessions;
	using Text2;
	/// <summary>
	/// Interprets the use case.
	/// </summary>
	internal sealed class StatusHandler : App.Threading.CommandHandler {
		private readonly PurchaseTracker _tracker;
		#region Constructors
		public StatusHandler(PurchaseTracker repository) {
			this._tracker = repository;
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Starts the use case.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public override void A(App.Threading.IRequest args) {
			try {
				// A message of another type gives a null msg. The resulting failure is rethrown as
				// SdkException with the original inside.
				StatusMessage msg = (args as StatusMessage);

				this._tracker.Track(msg.status, msg.timestamp);
			} catch (Exception ex) {
				throw new SdkException(Messages2.aBu() + ex.Message, ex);
			}
		}
		#endregion
	}
}
