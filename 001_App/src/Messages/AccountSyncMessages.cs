namespace Messages {
	using System;
	using System.Runtime.Serialization;
	using Configuration;
	using Logging;

	/// <summary>
	/// Exception that is thrown when a service cannot be found for retrieval.
	/// </summary>
	public sealed class RequestException : Exception {
		#region Constructors
		public RequestException(string message) : base(message) { }
		public RequestException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// Used for runtime deserialization; private is enough because the class is sealed.
		/// </summary>
		private RequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion
	}
}
namespace Messages {
	using Logging;
	using Configuration;

	/// <summary>
	/// A sync request that is handled by the <seealso cref="Handlers.SyncRequestHandler"/>.
	/// </summary>
	public sealed class SyncRequestMessage : MessageBase<SyncRequestMessage> {
		public LocalizedText target;

		/// <summary>
		/// Becomes the command key that CommandQueue uses to pick the worker.
		/// </summary>
		public string accountId;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SyncRequestMessage"/> class.
		/// </summary>
		public SyncRequestMessage() {
		}
		#endregion

		#region Dispatchable Methods

		#endregion

		#region Private Methods

		#endregion
	}
}
namespace Handlers {
	using System;
	using App.Actions;
	using Core;
	using Configuration;
	using Logging;
	using Messages;
	using Text2;

	/// <summary>
	/// Interprets the use case.
	/// </summary>
	internal sealed class SyncRequestHandler : App.Threading.CommandHandler {
		private readonly Sessions.CommandQueue _queue;
		#region Constructors
		public SyncRequestHandler(Sessions.CommandQueue repository) {
			this._queue = repository;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Starts the use case.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public override void A(App.Threading.IRequest args) {
			try {
				// Only requests whose envelope key is the SyncRequestMessage key are queued;
				// anything else is ignored without error.
				if (((App.Threading.IMessage)args).GetKey() == EventKey<SyncRequestMessage>.BCc) {
					SyncRequestMessage msg = args as SyncRequestMessage;
					SyncCommand command = new SyncCommand();
					command.SetKey(msg.accountId);
					command.message = msg;
					this._queue.Enqueue(command);
				}
			} catch (Exception ex) {
				// Any failure, including a null message, is rethrown as ClientException with the
				// original as inner exception.
				throw new ClientException(Messages2.aBS() + ex.Message, ex);
			}
		}
		/// <summary>
		/// Represents a workflow that forwards a sync request to the player service.
		/// </summary>
		internal class SyncCommand : Messages.DZ {
			public SyncRequestMessage message;
			#region Private Member Variables
			private string _key;
			#endregion
			public string GetKey() {
				return this._key;
			}
			public void SetKey(string p) {
				this._key = p;
			}
			/// <summary>
			/// Performs workflow step on the given player service.
			/// </summary>
			/// <param name="repository">Repository.</param>
			/// <param name="p">The answer transport.</param>
			public void Run(Sessions.CommandQueue repository, IPlayerController p) {
				// The queue's Dequeue is the completion callback, so the next command starts only
				// when the dispatch reports back.
				p.DispatchTo(repository.Dequeue, this.message.target);
			}
			/// <summary>
			/// Performs workflow step.
			/// </summary>
			/// <param name="repository">Repository.</param>
			public void Complete(Sessions.CommandQueue repository) {
				// Completion without a dispatch still removes the head command, reporting oH.
				repository.Dequeue(Severity.oH);
			}
			/// <summary>
			/// Determines if the given transaction supports these steps.
			/// </summary>
			/// <param name="p">The answer transport.</param>
			public bool ShouldProcess(IPlayerController p) {
				// Always true, so when the worker is not paused the queue subscribes and waits for
				// OnCommandDone instead of calling Run.
				return true;
			}
		}
		#endregion
	}
}
namespace Messages {
	using System;
	using Logging;
	using Configuration;

	/// <summary>
	/// A link request that is handled by the <seealso cref="Handlers.LinkRequestHandler"/>.
	/// </summary>
	public sealed class LinkRequestMessage : MessageBase<LinkRequestMessage> {
		public string linkToken;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Messages.LinkRequestMessage"/> class.
		/// </summary>
		public LinkRequestMessage() {
		}
		#endregion

		#region Dispatchable Methods
		#endregion

		#region Private Methods
		#endregion
	}
}
namespace Handlers {
	using System;
	using Core;
	using Messages;
	using Configuration;
	using Logging;
	using Text2;

	/// <summary>
	/// Queues link requests.
	/// </summary>
	internal sealed class LinkRequestHandler : App.Threading.CommandHandler {
		private readonly Sessions.CommandQueue _queue;
		#region Constructors
		public LinkRequestHandler(Sessions.CommandQueue repository) {
			this._queue = repository;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Queues the link request.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public override void A(App.Threading.IRequest args) {
			try {
				// No key check here. A message of another type gives a null msg, which ends in a
				// ClientException.
				LinkRequestMessage msg = args as LinkRequestMessage;
				LinkCommand command = new LinkCommand();
				command.SetKey(msg.linkToken);
				// The handler is the callback through which the command later publishes its
				// result.
				command.SetCallback(this);
				this._queue.Enqueue(command);
			} catch (Exception ex) {
				throw new ClientException(Messages2.aBs() + ex.Message, ex);
			}
		}
		/// <summary>
		/// Represents a workflow that waits for the player service and publishes its result.
		/// </summary>
		internal class LinkCommand : Messages.DZ {
			#region Private Member Variables
			private Sessions.CommandQueue _queue;
			private string _key;
			private App.Threading.CommandHandler _callback;
			#endregion
			public string GetKey() {
				return this._key;
			}
			public void SetKey(string p) {
				this._key = p;
			}
			public App.Threading.CommandHandler GetCallback() {
				return this._callback;
			}
			public void SetCallback(App.Threading.CommandHandler p) {
				this._callback = p;
			}
			/// <summary>
			/// Performs workflow step on the given player service.
			/// </summary>
			/// <param name="repository">Repository.</param>
			/// <param name="p">The answer transport.</param>
			public void Run(Sessions.CommandQueue repository, IPlayerController p) {
				// Stored so OnDone, which runs later, can release the queue.
				this._queue = repository;
				p.Subscribe(this.OnDone);
			}
			/// <summary>
			/// Performs workflow step.
			/// </summary>
			/// <param name="repository">Repository.</param>
			public void Complete(Sessions.CommandQueue repository) {
				repository.Dequeue(Severity.oH);
			}
			/// <summary>
			/// The end of the request.
			/// </summary>
			/// <param name="error">The resulting status of the event.</param>
			/// <param name="value">The resulting value.</param>
			private void OnDone(Severity error, string value) {
				// The queue is released before publishing, so handlers of the SaveMessage find it
				// free.
				this._queue.Dequeue(error);

				// The value is only passed on for of; any other severity publishes null.
				if (Severity.of != error) {
					value = null;
				}

				this.GetCallback().A().A(new SaveMessage() { Tag = Messages2.TN(), Key = this.GetKey(), Value = value });
			}
			/// <summary>
			/// Determines if the given transaction supports these steps.
			/// </summary>
			/// <param name="p">The answer transport.</param>
			public bool ShouldProcess(IPlayerController p) {
				// Always false, so the queue always runs this command directly through Run.
				return false;
			}
		}
		#endregion
	}
}
namespace Core {
	using System;
	using Configuration;
	using Algorithms;
	using Logging;

	/// <summary>
	/// Message that reports a conflicting service entry.
	/// </summary>
	public sealed class ConflictMessage : MessageBase<ConflictMessage> {
		#region Private Member Variables
		public string conflictKey;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ConflictMessage"/> class.
		/// </summary>
		public ConflictMessage() {
		}
		#endregion

		#region Dispatchable Methods
		#endregion

		#region Private Methods
		#endregion
	}
}
namespace Handlers {
	using System;
	using Core;
	using Configuration;
	using Logging;
	using Text2;

	/// <summary>
	/// Queues conflict notifications.
	/// </summary>
	internal sealed class ConflictHandler : App.Threading.CommandHandler {
		private readonly Sessions.CommandQueue _queue;
		#region Constructors
		public ConflictHandler(Sessions.CommandQueue repository) {
			this._queue = repository;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Queues the conflict notification.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public override void A(App.Threading.IRequest args) {
			try {
				// Like the link handler, this one does no key check; a null msg ends in a
				// ClientException.
				ConflictMessage msg = args as ConflictMessage;
				ConflictCommand command = new ConflictCommand();
				command.SetKey(msg.conflictKey);
				command.SetCallback(this);
				this._queue.Enqueue(command);
			} catch (Exception ex) {
				throw new ClientException(Messages2.aBT() + ex.Message, ex);
			}
		}
		/// <summary>
		/// Represents a workflow that stops the player service on a conflict.
		/// </summary>
		internal class ConflictCommand : Messages.DZ {
			#region Private Member Variables
			private string _key;
			private App.Threading.CommandHandler _callback;
			#endregion
			public string GetKey() {
				return this._key;
			}
			public void SetKey(string p) {
				this._key = p;
			}
			public App.Threading.CommandHandler GetCallback() {
				return this._callback;
			}
			public void SetCallback(App.Threading.CommandHandler p) {
				this._callback = p;
			}
			/// <summary>
			/// Stops the player service and finishes the transaction.
			/// </summary>
			/// <param name="repository">Repository.</param>
			/// <param name="p">The answer transport.</param>
			public void Run(Sessions.CommandQueue repository, IPlayerController p) {
				// Stop comes before Dequeue, and the command finishes as of without waiting for
				// the worker.
				p.Stop();
				repository.Dequeue(Severity.of);
			}
			/// <summary>
			/// Performs workflow step.
			/// </summary>
			/// <param name="repository">Repository.</param>
			public void Complete(Sessions.CommandQueue repository) {
			}
			/// <summary>
			/// Determines if the given transaction supports these steps.
			/// </summary>
			/// <param name="p">The answer transport.</param>
			public bool ShouldProcess(IPlayerController p) {
				// Always false, so the queue only uses Run and never reaches the empty Complete.
				return false;
			}
		}
		#endregion
	}
}
namespace Core {
	using System;

	using Logging;
	using Configuration;

	/// <summary>
	/// A transaction use-case that is handled by the <seealso cref="Handlers.CallbackHandler"/>.
	/// </summary>
	public sealed class CallbackMessage : MessageBase<CallbackMessage> {

		#region Private Member Variables

		public string callbackKey;
		public LocalizedStrings options;
		/// <summary>
		/// Called with the final severity before the queue moves on; may be null.
		/// </summary>
		public Action<Severity> onResult;
		/// <summary>
		/// Handed to SendItem unchanged.
		/// </summary>
		public object state;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Core.CallbackMessage"/> class.
		/// </summary>
		public CallbackMessage() {
		}
		#endregion
	}
}
namespace Handlers {
	using System;
	using App.Actions;
	using Logging;
	using Common2;
	using Core;
	using Configuration;
	using Text2;

	/// <summary>
	/// Interprets the use case.
	/// </summary>
	internal sealed class CallbackHandler : App.Threading.CommandHandler {
		private readonly Sessions.CommandQueue _queue;
		#region Constructors
		public CallbackHandler(Sessions.CommandQueue repository) {
			this._queue = repository;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Starts the use case.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public override void A(App.Threading.IRequest args) {
			try {
				// Only requests whose envelope key is the CallbackMessage key are queued.
				if (((App.Threading.IMessage)args).GetKey() == EventKey<CallbackMessage>.BCc) {
					CallbackMessage msg = args as CallbackMessage;
					CallbackCommand command = new CallbackCommand();
					command.SetKey(msg.callbackKey);
					command.message = msg;
					this._queue.Enqueue(command);
				}
			} catch (Exception ex) {
				throw new ClientException(Messages2.aBt() + ex.Message, ex);
			}
		}
		/// <summary>
		/// Represents a workflow that dispatches to the player service and reports the result.
		/// </summary>
		internal class CallbackCommand : Messages.DZ {
			public CallbackMessage message;
			private Sessions.CommandQueue _queue;
			#region Private Member Variables
			private string _key;
			#endregion
			public string GetKey() {
				return this._key;
			}
			public void SetKey(string p) {
				this._key = p;
			}
			/// <summary>
			/// Performs workflow step on the given player service.
			/// </summary>
			/// <param name="repository">Repository.</param>
			/// <param name="p">The answer transport.</param>
			public void Run(Sessions.CommandQueue repository, IPlayerController p) {
				this._queue = repository;
				p.Dispatch(this.OnDone, this.message.options);
			}
			/// <summary>
			/// Performs workflow step.
			/// </summary>
			/// <param name="repository">Repository.</param>
			public void Complete(Sessions.CommandQueue repository) {
				// Complete can be reached without Run when the queue subscribed instead, so the
				// queue reference is set here too.
				this._queue = repository;
				this.OnDone(Severity.oH);
			}
			/// <summary>
			/// The end of the request.
			/// </summary>
			/// <param name="error">The resulting status of the event.</param>
			private void OnDone(Severity error) {
				// onResult runs before Dequeue, so it still sees this command at the head.
				if (this.message.onResult != null) {
					this.message.onResult(error);
				}

				this._queue.Dequeue(error);
				// After Dequeue, the result and state also go to the worker lookup.
				this._queue.GetCurrentClient().SendItem(error, this.message.state);
			}
			/// <summary>
			/// Determines if the given transaction supports these steps and returns success.
			/// </summary>
			/// <returns><c>true</c> if this instance waiting the specified p; otherwise, <c>false</c>.</returns>
			/// <param name="p">The answer transport.</param>
			public bool ShouldProcess(IPlayerController p) {
				return true;
			}
		}
		#endregion
	}
}
namespace Core {
	using System;
	using Logging;
	using Configuration;
	using Common2;

	/// <summary>
	/// A transaction use-case.
	/// </summary>
	public sealed class ConnectMessage : MessageBase<ConnectMessage> {

		#region Private Member Variables

		public string connectKey;
		public string token;
		public CallbackContext request;
		public Action<Severity, IPlayerInfo> onComplete;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Core.ConnectMessage"/> class.
		/// </summary>
		public ConnectMessage() {
		}
		#endregion

		#region Dispatchable Methods
		#endregion

		#region Private Methods
		#endregion

	}
}
namespace Handlers {
	using System;
	using Logging;
	using Common2;
	using Core;
	using Configuration;
	using Text2;

	/// <summary>
	/// Interprets the use case.
	/// </summary>
	internal sealed class ConnectHandler2 : App.Threading.CommandHandler {
		private readonly Sessions.CommandQueue _queue;
		#region Constructors
		public ConnectHandler2(Sessions.CommandQueue repository) {
			this._queue = repository;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Starts the use case.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public override void A(App.Threading.IRequest args) {
			try {
				// No key check here; a message of another type gives a null msg and a
				// ClientException.
				ConnectMessage msg = args as ConnectMessage;
				ConnectCommand command = new ConnectCommand();
				command.SetKey(msg.connectKey);
				command.message = msg;
				this._queue.Enqueue(command);
			} catch (Exception ex) {
				throw new ClientException(Messages2.aBU() + ex.Message, ex);
			}
		}
		/// <summary>
		/// Represents a workflow that executes a request on the player service.
		/// </summary>
		internal class ConnectCommand : Messages.DZ {
			public ConnectMessage message;
			#region Private Member Variables
			private Sessions.CommandQueue _queue;
			private string _key;
			#endregion
			public string GetKey() {
				return this._key;
			}
			public void SetKey(string p) {
				this._key = p;
			}
			/// <summary>
			/// Performs workflow step on the given player service.
			/// </summary>
			/// <param name="repository">Repository.</param>
			/// <param name="p">The answer transport.</param>
			public void Run(Sessions.CommandQueue repository, IPlayerController p) {
				this._queue = repository;
				p.Execute(this.OnDone, this.message.token, this.message.request);
			}
			/// <summary>
			/// Performs workflow step.
			/// </summary>
			/// <param name="repository">Repository.</param>
			public void Complete(Sessions.CommandQueue repository) {
				// This path dequeues with oH and does not call onComplete.
				repository.Dequeue(Severity.oH);
			}
			/// <summary>
			/// The end of the request.
			/// </summary>
			/// <param name="error">The resulting status of the event.</param>
			/// <param name="outDataSet">The resulting player information.</param>
			private void OnDone(Severity error, IPlayerInfo outDataSet) {
				// onComplete runs before Dequeue; it may be null.
				if (this.message.onComplete != null) {
					this.message.onComplete(error, outDataSet);
				}

				this._queue.Dequeue(error);
			}
			/// <summary>
			/// Determines if the given transaction supports these steps and returns success.
			/// </summary>
			/// <returns><c>true</c> if this instance waiting the specified p; otherwise, <c>false</c>.</returns>
			/// <param name="p">The answer transport.</param>
			public bool ShouldProcess(IPlayerController p) {
				// Resume() is called as part of the check, and only when the worker's Pause()
				// returned false.
				return p.Resume();
			}
		}
		#endregion
	}
}
