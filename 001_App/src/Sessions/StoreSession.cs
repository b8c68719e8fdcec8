/*
 * Drives a settings journal and a lazily created command dispatcher in response to bus requests.
 * The constructor creates the journal with the given archive, registers it as a service and
 * subscribes handlers for thirteen request keys. Dispose unsubscribes those keys, unregisters the
 * journal and stops the dispatcher if one was ever created. Commit, Read and Activate hand
 * callbacks to the journal's current entry under a lock, and a successful checked commit opens the
 * dispatcher so that later Process calls wake it. Attempt, Reset and Rollback act only when
 * storage is found and discard any error.
 */
using System;

namespace Sessions
{
    public sealed class StoreSession : Commands.CacheBase, IDisposable
    {
        private readonly Logging.Host host;

        private readonly string storageKey;

        /// <summary>
        /// Resolved from the host services by key on every access, so it may be null.
        /// </summary>
        internal App.Scenery.ItemTracker Storage
        {
            get
            {
                return host.Services().Find(storageKey) as App.Scenery.ItemTracker;
            }
        }

        /// <summary>
        /// Cached delegate for GetMessage, created on first use by the checked Commit.
        /// </summary>
        private static Func<Exception, string> messageSelector;

        /// <summary>
        /// Volatile backing field, read directly by Dispose so that disposing never creates a
        /// dispatcher.
        /// </summary>
        private volatile Messages.CommandDispatcher dispatcher;

        private readonly object syncRoot = new object();

        private Configuration.Notifier journal;

        internal Configuration.Notifier Journal
        {
            get
            {
                return journal;
            }
            private set
            {
                journal = value;
            }
        }

        /// <summary>
        /// Reading this creates the dispatcher if it does not exist yet.
        /// </summary>
        internal int PendingCount
        {
            get
            {
                return Dispatcher.PendingCount;
            }
        }

        /// <summary>
        /// Created on first access from the storage and journal as they are at that moment; a null
        /// storage is passed along unchanged.
        /// </summary>
        private Messages.CommandDispatcher Dispatcher
        {
            get
            {
                if (null == dispatcher)
                {
                    dispatcher = new Messages.CommandDispatcher(Storage, Journal);
                }
                return dispatcher;
            }
            set
            {
                dispatcher = value;
            }
        }

        public StoreSession(Logging.Host owner, string key, Archive.SettingsArchive archive)
        {
            host = owner;
            storageKey = key;
            Journal = new Configuration.Notifier();
            Journal.SetArchive(archive);
            host.Services().Register(Journal);
            host.Bus().Subscribe(App.Actions.EventKey<Messages.FlushRequest>.Key, new Handlers.FlushHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ApplyRequest>.Key, new Handlers.ApplyHandler(this));
            // Each of the three callback keys gets a separate CallbackHandler2 instance, all bound
            // to this session.
            host.Bus().Subscribe(App.Actions.EventKey<Messages.CallbackRequest>.Key, new Handlers.CallbackHandler2(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ErrorCallbackRequest>.Key, new Handlers.CallbackHandler2(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.StartRequest>.Key, new Handlers.LifecycleHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.StopRequest>.Key, new Handlers.LifecycleHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.AbortRequest>.Key, new Handlers.LifecycleHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.CloseRequest>.Key, new Handlers.CloseHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ToggleRequest>.Key, new Handlers.ToggleHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.SetModeRequest>.Key, new Handlers.SetModeHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ResetStateRequest>.Key, new Handlers.ResetStateHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.CommitRequest>.Key, new Handlers.CommitHandler(this));
            host.Bus().Subscribe(App.Actions.EventKey<Messages.ResultCallbackRequest>.Key, new Handlers.CallbackHandler2(this));
        }

        public void Dispose()
        {
            host.Bus().Unsubscribe(App.Actions.EventKey<Messages.FlushRequest>.Key, App.Actions.EventKey<Messages.ApplyRequest>.Key, App.Actions.EventKey<Messages.ResultCallbackRequest>.Key, App.Actions.EventKey<Messages.CallbackRequest>.Key, App.Actions.EventKey<Messages.ErrorCallbackRequest>.Key, App.Actions.EventKey<Messages.StartRequest>.Key, App.Actions.EventKey<Messages.StopRequest>.Key, App.Actions.EventKey<Messages.AbortRequest>.Key, App.Actions.EventKey<Messages.CloseRequest>.Key, App.Actions.EventKey<Messages.ToggleRequest>.Key, App.Actions.EventKey<Messages.SetModeRequest>.Key, App.Actions.EventKey<Messages.ResetStateRequest>.Key, App.Actions.EventKey<Messages.CommitRequest>.Key);
            host.Services().Unregister<Configuration.Notifier>();
            if (null != dispatcher)
            {
                dispatcher.Stop();
                dispatcher = null;
            }
        }

        internal void Close()
        {
            Dispatcher.Start();
        }

        /// <summary>
        /// With processPending true, a FlushAll notification is processed first. The dispatcher is
        /// then stopped and only four of the subscriptions are removed, so the others stay active.
        /// </summary>
        internal void Flush(bool processPending)
        {
            if (processPending)
            {
                Process(Messages.NotifyKind.FlushAll);
            }
            Dispatcher.Stop();
            host.Bus().Unsubscribe(App.Actions.EventKey<Messages.FlushRequest>.Key, App.Actions.EventKey<Messages.ApplyRequest>.Key, App.Actions.EventKey<Messages.ToggleRequest>.Key, App.Actions.EventKey<Messages.ResetStateRequest>.Key);
        }

        /// <summary>
        /// Extracts the current entry against the storage clip and reports the outcome through the
        /// callback. Severity 0 succeeds at once. A warning logs every message joined by the
        /// separator and still succeeds. Any other severity reports failure with the exception
        /// returned by Peek and returns without opening the dispatcher. On success the callback
        /// runs before the dispatcher is opened, all inside the lock.
        /// </summary>
        internal void Commit(Action<bool, Exception> callback)
        {
            if (null == callback)
            {
                throw new ArgumentNullException(Text2.Messages2.CallbackRequired());
            }
            Archive.OperationResult result;
            lock (syncRoot)
            {
                result = Journal.Current().ExtractEntry(Storage.GetClip());
                if (0 != result.GetSeverity())
                {
                    if (Archive.OperationResult.SeverityLevel.Warning == result.GetSeverity())
                    {
                        Log.Error(Text2.Messages2.LogCategory(), Text2.Messages2.WarningsFormat(), string.Join(Text2.Messages2.Separator(), Algorithms.Enumerables.ToArray(Algorithms.Enumerables.Select(result.GetExceptions(), null == messageSelector ? messageSelector = StoreSession.GetMessage : messageSelector))));
                    }
                    else
                    {
                        callback(false, result.GetExceptions().Peek());
                        return;
                    }
                }
                callback(true, null);
                Dispatcher.IsOpen = true;
            }
        }

        /// <summary>
        /// Observes changes on the storage clip and reports whether the current entry is dirty; the
        /// callback reads whichever entry is current when it fires, not the one current at
        /// subscription.
        /// </summary>
        internal void Commit(System.Action<bool> callback)
        {
            if (null == callback)
            {
                throw new ArgumentNullException(Text2.Messages2.CallbackRequired());
            }
            lock (syncRoot)
            {
                Journal.Current().ObserveChanges(Storage.GetClip(), () => callback(Journal.Current().IsDirty()));
            }
        }

        /// <summary>
        /// Watches entries in the given mode and drops the status argument before calling back.
        /// </summary>
        internal void Read(System.Action<bool, Archive.SettingRecord> callback, Archive.SendStatus mode)
        {
            if (null == callback)
            {
                throw new ArgumentNullException(Text2.Messages2.CallbackRequired());
            }
            lock (syncRoot)
            {
                Journal.Current().WatchEntries((succeeded, record, status) => callback(succeeded, record), mode);
            }
        }

        internal void Activate(Archive.SendStatus mode)
        {
            lock (syncRoot)
            {
                Journal.Current().WatchEntries((succeeded, record, status) => OnActivated(succeeded, record, status), mode);
            }
        }

        /// <summary>
        /// Kinds at 32768 or above reset the dispatcher's count and lower kinds are accumulated,
        /// both under the lock. The wake happens outside the lock and only if the dispatcher is
        /// open, which the checked Commit sets.
        /// </summary>
        internal void Process(Messages.NotifyKind kind)
        {
            lock (syncRoot)
            {
                if (32768 <= (int)kind)
                {
                    Dispatcher.ResetCount();
                }
                else
                {
                    Dispatcher.Accumulate(kind);
                }
            }
            if (Dispatcher.IsOpen)
            {
                Dispatcher.Wake();
            }
        }

        /// <summary>
        /// Sends the status to the dispatcher asynchronously under the lock, creating the
        /// dispatcher if needed.
        /// </summary>
        internal void Enqueue(Archive.SendStatus status)
        {
            lock (syncRoot)
            {
                Dispatcher.SendAsync(status);
            }
        }

        /// <summary>
        /// Rotates the backup folder for the status only when storage is registered; every
        /// exception is swallowed, so callers never see a failure.
        /// </summary>
        internal void Attempt(Archive.SendStatus status)
        {
            try
            {
                if (null != Storage)
                {
                    Journal.Current().RotateBackupFolder(status);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// When storage is registered, queues a Stopped delivery followed by a Started one,
        /// discarding any error.
        /// </summary>
        internal void Reset(long ticks)
        {
            try
            {
                if (null != Storage)
                {
                    Dispatcher.QueueDelivery(Archive.SendStatus.Stopped, Archive.SendStatus.Started);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Flushes the journal's current provider with the status when storage exists, discarding
        /// any error.
        /// </summary>
        internal void Rollback(Archive.SendStatus status)
        {
            try
            {
                if (null != Storage)
                {
                    Journal.Current().FlushProvider(status);
                }
            }
            catch (System.Exception)
            {
            }
        }

        private static string GetMessage(Exception error)
        {
            return error.Message;
        }

        /// <summary>
        /// Only a successful watch is reported, as a completed migration with the watched status
        /// and record.
        /// </summary>
        private void OnActivated(bool succeeded, Archive.SettingRecord record, Archive.SendStatus status)
        {
            if (succeeded)
            {
                Journal.NotifyQueued(Archive.MigrationState.Completed, status, record);
            }
        }
    }

    /// <summary>
    /// Wraps store-session handler failures and marks them as command faults through ICommandFault.
    /// </summary>
    public sealed class StoreException : System.Exception, Commands.ICommandFault
    {
        public StoreException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
