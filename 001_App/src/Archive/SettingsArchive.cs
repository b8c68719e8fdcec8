/*
 * Saves and restores application state as zip archives in three storage providers chosen by
 * SendStatus, with entries tracked in an EntryHistory. Reading starts with ObserveChanges, whose
 * storage callbacks refill the history and set the dirty flag once all have arrived. ExtractEntry
 * reports Error without that flag and loads saved entries into a context, using the reader that
 * matches each entry's format. Writing goes from CreateRequest, which gathers containers, version
 * and label, to Write, which serializes each non-empty container list in binary, zips it,
 * optionally encrypts it and records it. syncLock guards the history, and modelLock guards the
 * cached container list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Algorithms;
using App.Core;
using App.Scenery;
using Behaviors;
using Configuration;
using Core;
using Ionic.Zip;
using Ionic.Zlib;
using Life.Model;
using Sessions;

namespace Archive
{
    public sealed class SettingsArchive
    {
        #region Fields

        /// <summary>
        /// modelLock guards only the lazily built containers list; syncLock guards the history and
        /// every storage call that touches it, including the load and scan callbacks.
        /// </summary>
        readonly object modelLock = new object();
        readonly object syncLock = new object();

        readonly EntryHistory history;
        readonly StorageProvider filesStorage, snapshotsStorage, galleryStorage;

        const SerializationFormat DefaultFormat = SerializationFormat.Binary;
        static CompressionLevel compressionLevel;

        readonly ArchiveOptions options;
        readonly SettingsManager settingsManager;

        /// <summary>
        /// Built once from the first context passed to CollectItems, then reused for every later
        /// request whatever context it passes.
        /// </summary>
        ReadOnlyCollection<IEntityContainer> containers;

        /// <summary>
        /// Because these are multicast delegates with return values, Invoke returns only the last
        /// registered handler's result, so the last validator or size provider added decides the
        /// outcome.
        /// </summary>
        Func<ObjectContext, bool> validators;
        Func<ObjectContext, long> sizeProviders;

        string password;
        /// <summary>
        /// dirty is set only after every storage callback from ObserveChanges has arrived, and
        /// synced only after ExtractEntry loads an entry.
        /// </summary>
        bool dirty;
        bool synced;

        #endregion

        #region Properties

        public void AddValidator(Func<ObjectContext, bool> handler) { validators += handler; }
        public void RemoveValidator(Func<ObjectContext, bool> handler) { validators -= handler; }
        public void AddSizeProvider(Func<ObjectContext, long> handler) { sizeProviders += handler; }
        public void RemoveSizeProvider(Func<ObjectContext, long> handler) { sizeProviders -= handler; }

        public string GetPassword() { return password; }
        public void SetPassword(string value) { password = value; }

        public bool IsDirty() { return dirty; }
        void SetDirty(bool value) { dirty = value; }

        public int GetEntryCount() { return history.Count; }

        public bool IsSynced() { return synced; }
        void SetSynced(bool value) { synced = value; }

        #endregion

        public SettingsArchive(ArchiveOptions schema, SettingsManager profileIntegration, StorageProvider files, StorageProvider snapshots, StorageProvider gallery)
        {
            files.Configure(schema);
            gallery.Configure(schema);
            snapshots.Configure(schema);

            options = schema;
            settingsManager = profileIntegration;

            filesStorage = files;
            galleryStorage = gallery;
            snapshotsStorage = snapshots;

            history = new EntryHistory(schema);
        }

        /// <summary>
        /// Snapshots and Gallery map to their own providers, and every other SendStatus value falls
        /// back to the files provider.
        /// </summary>
        StorageProvider GetStorage(SendStatus kind)
        {
            switch (kind)
            {
                case SendStatus.Snapshots:
                    return snapshotsStorage;
                case SendStatus.Gallery:
                    return galleryStorage;
                default:
                    return filesStorage;
            }
        }
        /// <summary>
        /// Returns 0 when no size provider is registered; the value becomes the request's Version.
        /// </summary>
        long QuerySize(ObjectContext context) { return sizeProviders == null ? 0L : sizeProviders.Invoke(context); }

        #region Slots

        /// <summary>
        /// Returns null until the history has been loaded or when no entry belongs to the storage
        /// for kind; otherwise returns the metadata of the first matching entry.
        /// </summary>
        public SettingRecord FindEntry(SendStatus kind)
        {
            if (IsDirty())
            {
                lock (syncLock)
                {
                    SyncEntry wrap = history.FirstOrDefault(_ => _.GetHandler() == GetStorage(kind));

                    if (wrap != null)
                        return wrap.GetMetadata();
                }
            }

            return null;
        }

        /// <summary>
        /// Compares non-empty labels, ignoring case, against the first one found: "abc" then "ABC"
        /// gives false, while "abc" then "abd" gives true. Null or empty labels are skipped.
        /// </summary>
        public bool HasMixedLabels()
        {
            string startHash = null;

            lock (syncLock)
            {
                foreach (var it in history)
                {
                    if (!string.IsNullOrEmpty(it.GetMetadata().Label))
                    {
                        if (null == startHash)
                            startHash = it.GetMetadata().Label;

                        else if (0 != string.Compare(startHash, it.GetMetadata().Label, true))
                            return true;
                    }
                }
            }

            return false;
        }


        public void RemoveEntries(SendStatus kind)
        {
            lock (syncLock)
            {
                // Entries are matched by the storage that handles them, as in FindEntry.
                history.RemoveWhere(_ => _.GetHandler() == GetStorage(kind));
            }
        }
        #endregion

        #region Read

        public void ObserveChanges(ObjectContext context, System.Action onFinish)
        {
            // One counter, shared by all three listeners, starts at the sum of the providers'
            // GetCount values, so onFinish waits until Decrement reports completion across all of
            // them.
            var state = new UpdateContext { PendingCount = new Counter(filesStorage.GetCount() + galleryStorage.GetCount() + snapshotsStorage.GetCount()), OnComplete = onFinish };

            history.ListenTo(filesStorage, _ => OnEntriesLoaded(_, state));
            history.ListenTo(galleryStorage, _ => OnEntriesLoaded(_, state));
            history.ListenTo(snapshotsStorage, _ => OnEntriesLoaded(_, state));
        }
        void OnEntriesLoaded(ICollection<SyncEntry> result, UpdateContext state)
        {
            lock (syncLock)
            {
                // The history is refilled on every callback, but the dirty flag and onFinish wait
                // for the last one.
                history.ReplaceAll(result);

                if (state.PendingCount.Decrement())
                {
                    SetDirty(true);

                    if (null != state.OnComplete)
                        state.OnComplete();
                }
            }
        }

        /// <summary>
        /// When the history was never loaded, a warning is added and the severity is forced to
        /// Error, yet the saved entries are still tried.
        /// </summary>
        public OperationResult ExtractEntry(ObjectContext context)
        {
            var result = new OperationResult();
            // readed stays null when every entry is unsaved, becomes false once an entry is tried
            // and becomes true only when one loads and validates; only false turns the result into
            // Error.
            bool? readed = null;

            if (!IsDirty())
            {
                result.AddException(new InvalidOperationException("Can't find any user in header"), OperationResult.SeverityLevel.Warning);
                result.RaiseSeverity(OperationResult.SeverityLevel.Error);
            }

            lock (syncLock)
            {
                var entries = history.Iterate();

                while (entries.MoveNext())
                {
                    var snapshot = entries.Current;

                    if (snapshot.IsUnsaved())
                        continue;

                    readed = false;

                    var _serializer = CreateReader(snapshot.GetStorageKind());

                    try
                    {
                        // An entry whose Size exceeds options.FormatVersion stops the whole scan
                        // with a SyncLimitException warning, which leaves readed false and the
                        // result at Error.
                        if (snapshot.GetMetadata().Size > options.FormatVersion)
                        {
                            result.AddException(new SyncLimitException(snapshot.GetMetadata().Size), OperationResult.SeverityLevel.Warning);
                            break;
                        }

                        // ReadEntries runs lazily, so a path mismatch surfaces as a
                        // SyncConflictException inside LoadSettings and is caught below as a
                        // warning.
                        if (_serializer.LoadSettings(context, ReadEntries(snapshot)))
                        {
                            // On a failed validation the context is refreshed before throwing, and
                            // the catch then moves on to the next entry.
                            if (null != validators && true != validators.Invoke(context))
                            {
                                context.Refresh();
                                throw new SyncEntryException(snapshot);
                            }

                            // Settings stored with the entry are applied as pending values only
                            // after validation passes.
                            foreach (var setting in snapshot.GetTags())
                                settingsManager.SetPendingValue((Setting)setting.Index, setting.Value);

                            readed = true;
                            SetSynced(true);

                            break;
                        }
                    }
                    catch (Exception e) { result.AddException(e, OperationResult.SeverityLevel.Warning); }
                    finally { _serializer.Dispose(); }
                }
            }

            // Comparing with false keeps null, which means no saved entry was found, from being
            // reported as Error.
            if (false == readed)
                result.RaiseSeverity(OperationResult.SeverityLevel.Error);

            return result;
        }
        public void WatchEntries(Action<bool, SettingRecord, SendStatus> onComplete, SendStatus source)
        {
            lock (syncLock)
            {
                // The scan state belongs to each call, so separate WatchEntries calls for
                // different storages collect independently.
                var state = new ScanContext { PendingCount = new Counter(GetStorage(source).GetCount()), Callback = onComplete, Collected = new List<SyncEntry>(), Scope = source };
                history.ListenTo(GetStorage(source), _ => OnEntriesScanned(_, state));
            }
        }
        void OnEntriesScanned(ICollection<SyncEntry> result, ScanContext state)
        {
            lock (syncLock)
            {
                // Results from every callback are accumulated before the counter allows the final
                // comparison.
                state.Collected.AddRange(result);

                if (state.PendingCount.Decrement())
                {
                    var received = false;
                    // Each collected entry is compared with the first history entry, and the first
                    // one that orders below it is returned with received set to true.
                    var _node = history.First;
                    SettingRecord _less = null, _capacity = null;

                    foreach (var i in state.Collected)
                    {
                        if (_capacity == null)
                            _capacity = i.GetMetadata();

                        if (0 > i.CompareTo(_node))
                        {
                            _less = i.GetMetadata();
                            received = true;
                            break;
                        }
                    }

                    // When there is no such entry, the first collected entry's metadata is
                    // returned with received false, or null when nothing was collected.
                    if (_less == null)
                        _less = _capacity;

                    if (null != state.Callback)
                        state.Callback(received, _less, state.Scope);
                }
            }
        }
        #endregion

        #region Write

        public OperationResult ProcessRequest(SendStatus kind, ObjectContext context)
        {
            // Any exception from collecting or writing comes back as an Error result rather than
            // being thrown.
            try { return WriteRequest(CreateRequest(kind, context, null)); }
            catch (Exception e) { var result = new OperationResult(); result.AddException(e, OperationResult.SeverityLevel.Error); return result; }
        }
        public OperationResult ExecuteRequest(SessionState request)
        {
            try { return WriteRequest(request); }
            catch (Exception e) { var result = new OperationResult(); result.AddException(e, OperationResult.SeverityLevel.Error); return result; }
        }
        /// <summary>
        /// The label is read from the account setting named in the options; a value that is not a
        /// string gives null.
        /// </summary>
        public SessionState CreateRequest(SendStatus slot, ObjectContext context, Action<OperationResult> completed)
        {
            var x = new SessionState();
            x.ItemsByKey = CollectItems(context);
            x.Version = QuerySize(context);
            x.Owner = slot;
            x.Callback = completed;
            x.Label = settingsManager.GetValue(options.AccountSetting) as string;
            return x;
        }

        OperationResult WriteRequest(SessionState request)
        {
            // Requests are always written in binary, and the writer is disposed after the single
            // write.
            using (var writer = CreateWriter(SerializationFormat.Binary)) return Write(request, writer, SerializationFormat.Binary);
        }
        OperationResult Write(SessionState request, IEntryWriter writer, SerializationFormat serializer)
        {
            if (null == request)
                throw new ArgumentNullException("o");

            var result = new OperationResult();
            
            try
            {
                using (var archive = new ZipFile())
                {
                    archive.AlternateEncodingUsage = ZipOption.AsNecessary;
                    archive.CompressionLevel = compressionLevel;

                    // The archive is saved into memory first and is recorded only if saving
                    // succeeded.
                    var output = new MemoryStream();

                    // A null or empty password leaves the archive unencrypted; ReadEntries opens
                    // encrypted entries with the current password, so that password must match at
                    // read time.
                    if (!string.IsNullOrEmpty(GetPassword()))
                    {
                        archive.Encryption = EncryptionAlgorithm.WinZipAes256;
                        archive.Password = GetPassword();
                    }

                    foreach (var pair in request.ItemsByKey)
                    {
                        var schema = pair.Key;
                        var data = pair.Value;

                        // Empty lists are skipped, so a container with no items gets no zip entry.
                        if (0 < data.Count)
                        {
                            var stream = writer.Serialize(data);
                            stream.Flush();
                            // Writers may return a stream positioned at its end, as
                            // BinarySettingsWriter does, so the stream is rewound before the zip
                            // reads it.
                            stream.Position = 0;

                            // The entry name is the container's location, which is the key
                            // JsonSettingsReader turns back into a NodeId.
                            var entry = archive.AddEntry(((IResourceInfo)schema).GetLocation().ToInvariantString(), stream);
                            entry.AlternateEncoding = Encoding.GetEncoding(Text2.Messages2.Fn());
                            entry.AlternateEncodingUsage = ZipOption.AsNecessary;
                        }
                    }

                    archive.Save(output);

                    output.Flush();
                    // Rewound so that history.Record reads the archive from its start.
                    output.Position = 0;

                    lock (syncLock)
                    {
                        // Recorded only under the owner's storage, together with the current
                        // non-default persistent settings that ExtractEntry later reapplies.
                        history.Record(output, serializer, request.Version, request.Label, CollectSettings(), new StorageProvider[] { GetStorage(request.Owner) });
                        settingsManager.RequestFlush();
                    }
                }
            }
            catch (Exception e) { result.AddException(e, OperationResult.SeverityLevel.Error); }

            return result;
        }
        Dictionary<IEntityContainer, System.Collections.IList> CollectItems(ObjectContext context)
        {
            lock (modelLock)
            {
                if (null == containers)
                    containers = context.Items().Where(IsPersistable).ToList().AsReadOnly();

                // Each call returns fresh lists from CreateList, keyed by container, for the
                // writer to serialize.
                var capacity = new Dictionary<IEntityContainer, System.Collections.IList>(containers.Count);

                for (int i = 0; i < containers.Count; i++)
                {
                    var schema = containers[i];
                    var serialize = schema.CreateList();

                    capacity.Add(schema, serialize);
                }

                return capacity;
            }
        }
        #endregion

        public void RotateBackupFolder(SendStatus kind)
        {
            var now = System.DateTime.UtcNow;
            var week = UnixTime.GetWeekOfYear(now);
            // DayOfWeek (0 to 6) plus 7 in odd weeks gives keys 0 to 13: a Wednesday (3) gives 10
            // in week 5 and 3 in week 4, so backups cycle over two weeks.
            var day = (int)now.DayOfWeek + (week % 2) * 7;

            var key = string.Format("{0}", day);

            lock (syncLock)
            {
                GetStorage(kind).Backup(history, new[] { key });
            }
        }

        public RoutingTable CreateRoute(SendStatus source, SendStatus destination)
        {
            var x = new RoutingTable();
            x.SetPrimary(source);
            x.SetSecondary(destination);
            return x;
        }
        /// <summary>
        /// Copies the archive found in the source storage under the given subfolders into the
        /// destination, clearing the destination first; if nothing opens, the result stays empty
        /// with severity None.
        /// </summary>
        public OperationResult CopyBetween(SendStatus source, SendStatus destination, params string[] subfolders)
        {
            var result = new OperationResult();

            lock (syncLock)
            {
                try
                {
                    var target = GetStorage(destination);
                    SerializationFormat serializer;
                    Stream stream;

                    if (GetStorage(source).TryOpen(out stream, out serializer, subfolders))
                    {
                        target.Clear();
                        // The copy is recorded with version 0 and no label, alongside the current
                        // non-default settings.
                        history.Record(stream, serializer, 0, null, CollectSettings(), new StorageProvider[] { target });
                        settingsManager.RequestFlush();
                    }
                }
                catch (Exception e)
                {
                    result.AddException(e, OperationResult.SeverityLevel.Error);
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only persistent settings whose value differs from the default, stored by their int
        /// index, which ExtractEntry casts back to Setting.
        /// </summary>
        List<MetadataTag> CollectSettings()
        {
            var collection = new List<MetadataTag>();

            foreach (Setting setting in settingsManager.GetPersistentSettings())
            {
                object value;
                if (!settingsManager.IsDefault(setting, out value))
                {
                    collection.Add(new MetadataTag((int)setting, value));
                }
            }

            return collection;
        }

        public void FlushProvider(SendStatus kind)
        {
            lock (syncLock)
            {
                var target = GetStorage(kind);
                target.Clear();
            }
        }

        #region Static

        /// <summary>
        /// Binary gets the binary writer, and every other format gets the JSON writer.
        /// </summary>
        static IEntryWriter CreateWriter(SerializationFormat format)
        {
            switch (format)
            {
                case SerializationFormat.Binary:
                    return new BinarySettingsWriter();
                default:
                    return new JsonSettingsWriter();
            }
        }
        /// <summary>
        /// Each saved entry's storage kind picks its reader the same way: binary for Binary, JSON
        /// for anything else.
        /// </summary>
        static IEntryReader CreateReader(SerializationFormat format)
        {
            switch (format)
            {
                case SerializationFormat.Binary:
                    return new BinarySettingsReader();
                default:
                    return new JsonSettingsReader();
            }
        }

        /// <summary>
        /// This is an iterator, so the path check, opening the stream and reading the zip happen
        /// only when enumeration starts, and the zip is disposed when enumeration ends.
        /// </summary>
        IEnumerable<KeyValuePair<string, System.IO.Stream>> ReadEntries(SyncEntry source)
        {
            if (!source.MatchesPath())
                throw new SyncConflictException(source);

            var input = source.OpenStream();

            using (var zip = ZipFile.Read(input))
            {
                zip.AlternateEncoding = Encoding.GetEncoding(Text2.Messages2.Fn());
                zip.AlternateEncodingUsage = ZipOption.AsNecessary;

                foreach (var entry in zip)
                {
                    entry.AlternateEncoding = Encoding.GetEncoding(Text2.Messages2.Fn());
                    entry.AlternateEncodingUsage = ZipOption.AsNecessary;

                    // Encrypted entries are opened with the current password, while plain ones
                    // need none.
                    Stream reader = !entry.UsesEncryption ? entry.OpenReader() : entry.OpenReader(GetPassword());
                    yield return new KeyValuePair<string, Stream>(entry.FileName, reader);
                }
            }
        }

        /// <summary>
        /// Excludes containers whose GetLocation() is 0 or LoadState.Failed.
        /// </summary>
        static bool IsPersistable(IEntityContainer _)
        {
            return 0 != _.GetLocation() && ObjectContext.LoadState.Failed != _.GetLocation();
        }
        #endregion

        /// <summary>
        /// Shared by the three load listeners of a single ObserveChanges call.
        /// </summary>
        sealed class UpdateContext
        {
            public Counter PendingCount;
            public System.Action OnComplete;
        }

        /// <summary>
        /// Holds the per-scan state for one WatchEntries call and its callbacks.
        /// </summary>
        sealed class ScanContext
        {
            public List<SyncEntry> Collected;
            public Counter PendingCount;
            public Action<bool, SettingRecord, SendStatus> Callback;
            public SendStatus Scope;
        }
    }
}
