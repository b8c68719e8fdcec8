/*
 * Turns application actions into typed messages posted to a shared dispatcher: most service
 * classes here make a small change or lookup and then post a DataModel-derived message describing
 * it through the Dispatcher returned by GetService. Several methods read a value from an object
 * before changing it, so the posted message carries the state from before the change. TrackedItems
 * and ItemTracker keep shared collections behind private locks; TrackedItems posts only after its
 * lock is released, while ItemTracker.Play posts while holding its type lock. TrackerBase and
 * ItemTracker register ObjectContext change callbacks in Start and remove the same handlers in
 * Stop, and Channel moves byte payloads through an ApiClient. ItemTracker also keeps a set of
 * nodes and compares each node's bonus value with the context's running total to decide which are
 * due.
 */
namespace Archive {
    using Algorithms;
    using AnimationData;
    using App.Actions;
    using App.Threading;
    using Core;
    using Handlers;
    using Logging;
    using Models;
    using Nodes;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Creates Unit objects from components, lets callers adjust each one, and posts the units that
    /// have a nonzero parent as one batch message.
    /// </summary>
    public sealed class ItemSender : ServiceLocator<ItemSender> {
        private const ushort DefaultSlots = 1;

        /// <summary>
        /// The Unit is registered in the context, then slots, weight, children and level are set.
        /// After that q and then r may change it before it is posted. The unit is returned even
        /// when it is left out of the batch.
        /// </summary>
        public Unit SendItem(Component2 p, Action<Unit> q, Action<Unit> r, ushort s, float t, object u, short v, QuantifiedNode[] w = null) {
            Unit y = ObjectContext.Add4<Unit>(p);
            y.SetSlots(s);
            y.SetWeight(t);
            y.SetChildren(w);
            y.SetLevel(v);
            if (q != null) {
                q(y);
            }
            if (r != null) {
                r(y);
            }
            // A unit whose parent is 0 is still returned, but the batch holds no items; an empty
            // batch message is still posted with context u.
            this.DispatchBatch((ICollection<Unit>) ((y.GetParent() != 0) ? new Unit[] { y } : new Unit[0]), u);

            return y;
        }

        /// <summary>
        /// Batch form of SendItem. Every unit gets a fixed slot count of 1 and weight 1f, and they
        /// share the same children array t and level s. Only units whose parent is nonzero after
        /// both callbacks are collected. If o is empty, an empty batch is still posted.
        /// </summary>
        public ICollection<Unit> SendItems(ICollection<Component2> o, Action<Unit> p, Action<Unit> q, object r, short s, QuantifiedNode[] t) {
            // The buffer is sized to the input count; units that are left out only leave it
            // shorter, for example 5 components of which 2 end with parent 0 give 3 entries.
            ItemBuffer<Unit> u = new ItemBuffer<Unit>(o.Count);
            foreach (Component2 z in o) {
                Unit y = ObjectContext.Add4<Unit>(z);
                y.SetSlots(1);
                y.SetWeight(1f);
                y.SetChildren(t);
                y.SetLevel(s);
                if (p != null) {
                    p(y);
                }
                if (q != null) {
                    q(y);
                }
                if (y.GetParent() != 0) {
                    u.Add(y);
                }
            }
            // The message gets a read-only wrapper over the buffer, while the caller gets the
            // buffer itself as the return value.
            this.DispatchBatch((ICollection<Unit>) new ReadOnlyList2<Unit>(u), r);

            return u;
        }

        /// <summary>
        /// Posts one ItemBatchMessage holding the whole collection and an optional context object;
        /// SendItem and SendItems reach the dispatcher only through this method.
        /// </summary>
        private void DispatchBatch(ICollection<Unit> o, object p = null) { ((Dispatcher) this.GetService()).Post((IMessage) new ItemBatchMessage { items = o, context = p }); }

        public void DispatchItem(Unit o, object p = null) { ((Dispatcher) this.GetService()).Post((IMessage) new ItemMessage { item = o, context = p }); }

        /// <summary>
        /// Posts a single item together with the node it came from and a count, with no check on
        /// any argument.
        /// </summary>
        public void DispatchLinked(Unit o, QuantifiedNode p, int q, object r) {
            ((Dispatcher) this.GetService()).Post((IMessage) new ItemWithTagMessage { item = o, source = p, count = q, context = r });
        }

        /// <summary>
        /// Returns 0 when no context is given; otherwise the context measures the owner of the
        /// unit's bonus with fixed arguments false and null.
        /// </summary>
        public long ComputeDelay(Unit o, ObjectContext p) { return (p != null) ? p.MeasureSize(o.GetBonus().GetOwner(), false, null) : 0L; }
    }

    /// <summary>
    /// Message posted by NamePublisher.PublishGroup when the loader reports back; Tag is the
    /// caller's object passed through unchanged.
    /// </summary>
    public sealed class GroupAssigned : DataModel<GroupAssigned> {
        public PurchaseStatus Kind;
        public IEnumerable<TextEntry> Members;
        public object Tag;
    }

    /// <summary>
    /// Only Status and Cause are filled by NamePublisher.PublishStatus; the three string fields are
    /// left null there.
    /// </summary>
    public sealed class StatusChanged : DataModel<StatusChanged> {
        public PurchaseStatus Status;
        public SyncOptions Cause;
        public string Description;
        public string Reason;
        public string Detail;
    }

    /// <summary>
    /// Passes names to a scene loader and turns the loader's reports into dispatcher messages.
    /// </summary>
    public sealed class NamePublisher : ServiceLocator<NamePublisher> {
        private ISceneLoader loader;
        /// <summary>
        /// Static and shared by all instances; created lazily on the first PublishGroup call and
        /// reused afterwards.
        /// </summary>
        private static Func<Unit, string> nameSelector;

        public NamePublisher(ISceneLoader l) {
            this.loader = l;
            // From this point every Progress report from the loader is posted as a StatusChanged
            // message, so the loader must outlive or detach from this instance.
            this.loader.Progress += new Action<PurchaseStatus, SyncOptions>(this.PublishStatus);
        }

        /// <summary>
        /// Projects each unit to the label of its bonus and hands the names to LoadAll. The
        /// callback posts a GroupAssigned with the reported status and members, tagged with g, each
        /// time the loader calls it.
        /// </summary>
        public void PublishGroup(IEnumerable<Unit> p, object g) {
            IEnumerable<Unit> f = p;
            if (nameSelector == null) {
                nameSelector = delegate(Unit o) {
                    return o.GetBonus().Label;
                };
            }
            IEnumerable<string> l = Enumerables.Select<Unit, string>(f, nameSelector);

            this.loader.LoadAll(l, delegate(PurchaseStatus status, IEnumerable<TextEntry> members) {
                ((Dispatcher) this.GetService()).Post((IMessage) new GroupAssigned { Kind = status, Members = members, Tag = g });
            });
        }

        /// <summary>
        /// An empty or null t skips the loader and at once reports Invalid with no cause; otherwise
        /// the loader is asked to find s with a fixed count of 1 and t.
        /// </summary>
        public void PublishName(string s, string t) {
            if (!string.IsNullOrEmpty(t)) {
                this.loader.Find(s, 1, t);
            } else {
                this.PublishStatus(PurchaseStatus.Invalid, null);
            }
        }

        /// <summary>
        /// Also serves as the Progress handler subscribed in the constructor.
        /// </summary>
        private void PublishStatus(PurchaseStatus k, SyncOptions l) { ((Dispatcher) this.GetService()).Post((IMessage) new StatusChanged { Status = k, Cause = l }); }
    }

    public sealed class ItemsChanged : DataModel<ItemsChanged> {
        public IList<QuantifiedNode> Items;
    }

    public sealed class ItemRefreshed : DataModel<ItemRefreshed> {
        public MapItem Target;
        public object State;
    }

    public sealed class ItemPlaced : DataModel<ItemPlaced> {
        public SecondaryItem Container;
        public MapItem Previous;
        public MapItem Next;
        public NodeGroup2 Position;
        public int? Row;
        public int? Column;
        public byte? Depth;
    }

    public sealed class ItemCleared : DataModel<ItemCleared> {
    }

    public sealed class StyleApplied : DataModel<StyleApplied> {
        public MapItem Element;
        public ErrorCode Style;
        public ErrorCode Original;
    }

    public sealed class AppearanceApplied : DataModel<AppearanceApplied> {
        public MapItem Element;
        public Mode Appearance;
    }

    /// <summary>
    /// Keeps the root container and a list of tracked nodes. List changes happen under the sync
    /// lock, and each change posts an ItemsChanged message once the lock is released.
    /// </summary>
    public sealed class TrackedItems : ServiceLocator<TrackedItems> {
        private SecondaryItem root;

        public SecondaryItem Root() {
            return this.root;
        }

        /// <summary>
        /// Filters the list to nodes of type T while the lock is held, so a concurrent SetItems or
        /// AddItems cannot change the list during the scan.
        /// </summary>
        public IList<T> Fetch<T>() where T : QuantifiedNode {
            object obj2;
            Monitor.Enter(obj2 = this.sync);
            IList<T> l;
            try {
                l = Enumerables.ToList<T>(Enumerables.OfType<T>(this.items));
            } finally {
                Monitor.Exit(obj2);
            }
            return l;
        }

        /// <summary>
        /// Replaces the whole list with a new list built from o. Because the field is swapped
        /// rather than cleared, the posted message wraps the old list object, which this class no
        /// longer changes.
        /// </summary>
        public void SetItems(IEnumerable<QuantifiedNode> o) {
            object obj2;
            ItemsChanged p = new ItemsChanged();
            Monitor.Enter(obj2 = this.sync);
            try {
                p.Items = new ReadOnlyList2<QuantifiedNode>(this.items);
                this.items = new List<QuantifiedNode>(o);
            } finally {
                Monitor.Exit(obj2);
            }
            ((Dispatcher) this.GetService()).Post((IMessage) p);
        }

        /// <summary>
        /// Appends o to the current list in place; the message wrapper is built from the list
        /// before AddRange, with a second argument of true.
        /// </summary>
        public void AddItems(QuantifiedNode[] o) {
            object obj2;
            ItemsChanged p = new ItemsChanged();
            Monitor.Enter(obj2 = this.sync);
            try {
                p.Items = new ReadOnlyList2<QuantifiedNode>(this.items, true);
                this.items.AddRange(o);
            } finally {
                Monitor.Exit(obj2);
            }
            ((Dispatcher) this.GetService()).Post((IMessage) p);
        }

        /// <summary>
        /// Items of o that are not in the list are skipped. Each entry of o removes one matching
        /// occurrence, so a node listed twice in o removes two occurrences if there are two.
        /// </summary>
        public void RemoveItems(QuantifiedNode[] o) {
            object obj2;
            ItemsChanged p = new ItemsChanged();
            Monitor.Enter(obj2 = this.sync);
            try {
                p.Items = new ReadOnlyList2<QuantifiedNode>(this.items, true);
                foreach (QuantifiedNode r in o) {
                    if (this.items.Contains(r)) {
                        this.items.Remove(r);
                    }
                }
            } finally {
                Monitor.Exit(obj2);
            }
            ((Dispatcher) this.GetService()).Post((IMessage) p);
        }

        /// <summary>
        /// Swaps in a new empty list, so the posted message wraps the old list with its former
        /// contents.
        /// </summary>
        public void ClearItems() {
            object obj2;
            ItemsChanged o = new ItemsChanged();
            Monitor.Enter(obj2 = this.sync);
            try {
                o.Items = new ReadOnlyList2<QuantifiedNode>(this.items);
                this.items = new List<QuantifiedNode>();
            } finally {
                Monitor.Exit(obj2);
            }
            ((Dispatcher) this.GetService()).Post((IMessage) o);
        }

        /// <summary>
        /// Registers the block as a MapItem in the object context and posts ItemRefreshed with the
        /// caller's state; the tracked list is not touched.
        /// </summary>
        public void AddNode(Block p, object q) {
            MapItem j = ObjectContext.Add4<MapItem>(p);

            ((Dispatcher) this.GetService()).Post((IMessage) new ItemRefreshed { Target = j, State = q });
        }

        /// <summary>
        /// Posts ItemCleared only when the new root differs from the current one, so setting the
        /// same root again posts nothing.
        /// </summary>
        public void SetRoot(SecondaryItem n) {
            if (n != this.root) {
                this.root = n;

                ((Dispatcher) this.GetService()).Post((IMessage) new ItemCleared());
            }
        }

        /// <summary>
        /// Posts the placement as given; nullable row, column and depth stay null when the caller
        /// has none.
        /// </summary>
        public void PlaceItem(SecondaryItem o, MapItem p, MapItem q, NodeGroup2 r, int? s, int? t, byte? u) {
            ItemPlaced v = new ItemPlaced {
                Container = o,
                Previous = p,
                Next = q,
                Position = r,
                Row = s,
                Column = t,
                Depth = u
            };

            ((Dispatcher) this.GetService()).Post((IMessage) v);
        }

        public void ApplyStyle(MapItem o, ErrorCode p) {
            // Original is read with GetNode before SetSensor runs, so the message carries both the
            // old and the new style.
            StyleApplied q = new StyleApplied {
                Element = o,
                Style = p,
                Original = o.GetNode()
            };

            o.SetSensor(p);

            ((Dispatcher) this.GetService()).Post((IMessage) q);
        }

        public void ApplyAppearance(MapItem o, Mode p) {
            // Appearance is read from GetContainer before SetHitbox applies p, so the message
            // holds the value from before the change, and p itself is not in it.
            AppearanceApplied q = new AppearanceApplied {
                Element = o,
                Appearance = o.GetContainer()
            };

            o.SetHitbox(p);

            ((Dispatcher) this.GetService()).Post((IMessage) q);
        }

        /// <summary>
        /// Lock shared by every list operation above; the items field is replaced only while it is
        /// held.
        /// </summary>
        private readonly object sync = new object();
        private List<QuantifiedNode> items = new List<QuantifiedNode>();
    }

    public sealed class RootLoaded : DataModel<RootLoaded> {
    }

    public sealed class ItemsDetached : DataModel<ItemsDetached> {
    }

    public sealed class ItemsFlushed : DataModel<ItemsFlushed> {
    }
}

namespace Configuration {
    using Algorithms;
    using App.Actions;
    using App.Core;
    using App.Scenery;
    using App.Threading;
    using Archive;
    using Core;
    using Handlers;
    using Logging;
    using Nodes;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Posted by Notifier.NotifyFailed; Failure may be null when the caller passes no exception.
    /// </summary>
    public sealed class LoadFailed : DataModel<LoadFailed> {
        public OperationResult Request;
        public Exception Failure;
    }

    public sealed class RequestStarted : DataModel<RequestStarted> {
        public MigrationState Request;
    }

    public sealed class RequestQueued : DataModel<RequestQueued> {
        public MigrationState Request;
        public SendStatus Options;
        public SettingRecord Context;
    }

    /// <summary>
    /// Holds the current settings archive and a multicast handler list, and posts messages for the
    /// stages of a load.
    /// </summary>
    public sealed class Notifier : ServiceLocator<Notifier> {
        public void AddHandler(Action<SyncNotice, Action<Context>, SettingRecord, SettingRecord> o) {
            this.handlers += o;
        }

        public void RemoveHandler(Action<SyncNotice, Action<Context>, SettingRecord, SettingRecord> o) {
            this.handlers -= o;
        }

        public SettingsArchive Current() {
            return this.archive;
        }

        public void SetArchive(SettingsArchive o) {
            this.archive = o;
        }

        public void NotifyReady() {
            ((Dispatcher) this.GetService()).Post((IMessage) new RootLoaded());
        }

        public void NotifyFailed(OperationResult p, Exception q = null) {
            ((Dispatcher) this.GetService()).Post((IMessage) new LoadFailed { Request = p, Failure = q });
        }

        public void NotifyCompleted() {
            ((Dispatcher) this.GetService()).Post((IMessage) new ItemsDetached());
        }

        public void NotifyStarted(MigrationState s) {
            ((Dispatcher) this.GetService()).Post((IMessage) new RequestStarted { Request = s });
        }

        public void NotifyStopped() {
            ((Dispatcher) this.GetService()).Post((IMessage) new ItemsFlushed());
        }

        public void NotifyQueued(MigrationState t, SendStatus u, SettingRecord v = null) {
            ((Dispatcher) this.GetService()).Post((IMessage) new RequestQueued { Request = t, Options = u, Context = v });
        }

        /// <summary>
        /// Calls all registered handlers in the order they were added; with none registered the
        /// call does nothing. The two records default to null.
        /// </summary>
        public void Raise(SyncNotice o, Action<Context> p, SettingRecord q = null, SettingRecord r = null) {
            if (this.handlers != null) {
                this.handlers(o, p, q, r);
            }
        }

        /// <summary>
        /// Built up with += and -=; becomes null again once the last handler is removed, which is
        /// why Raise checks for null.
        /// </summary>
        private Action<SyncNotice, Action<Context>, SettingRecord, SettingRecord> handlers;
        private SettingsArchive archive;
    }

    public sealed class ElementStyled : DataModel<ElementStyled> {
        public TimedRecord Element;
        public Quality Style;
    }

    public sealed class ChildAttached : DataModel<ChildAttached> {
        public GroupRecord Parent;
        public TimedRecord Child;
    }

    /// <summary>
    /// Changes TimedRecord objects; only ApplyStyle and AttachChild post messages.
    /// </summary>
    public sealed class ElementService : ServiceLocator<ElementService> {
        public void ApplyBehavior(TimedRecord n, IRequestHandler d) {
            // A null record throws ArgumentNullException before anything changes; d is passed on
            // unchecked.
            if (null == n) {
                throw new ArgumentNullException(Text2.Messages2.ItemParamName());
            }
            n.SetParent(d);
        }

        public void ApplyStyle(TimedRecord n, Quality d) {
            if (null == n) {
                throw new ArgumentNullException(Text2.Messages2.ItemParamName());
            }
            // The old kind is captured before SetContext applies d, and the message is posted
            // after the change.
            ElementStyled action = new ElementStyled {
                Element = n,
                Style = n.GetKind()
            };
            n.SetContext(d);
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }

        /// <summary>
        /// Posts the parent and child as given, without null checks and without changing either
        /// object.
        /// </summary>
        public void AttachChild(GroupRecord n, TimedRecord l) {
            ChildAttached action = new ChildAttached {
                Parent = n,
                Child = l
            };
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }
    }

    public sealed class TextMessage : DataModel<TextMessage> {
        public string Text;
        public EventKind Status;
    }

    public sealed class OptionsMessage : DataModel<OptionsMessage> {
        public ConnectionInfo Options;
        public EventKind Status;
    }

    public sealed class EntriesMessage : DataModel<EntriesMessage> {
        public ICollection<NetworkInfo> Entries;
        public EventKind Status;
    }

    public sealed class BodyMessage : DataModel<BodyMessage> {
        public string Body;
        public EventKind Status;
    }

    public sealed class DescriptorMessage : DataModel<DescriptorMessage> {
        public EventKind Status;
        public ResponseInfo Descriptor;
    }

    /// <summary>
    /// Sends requests through an ApiClient, using an UploadQueue built on the same client, and
    /// posts their replies as typed messages.
    /// </summary>
    public sealed class Channel : ServiceLocator<Channel> {
        private readonly ApiClient client;
        private readonly UploadQueue queue;

        private string name;

        public string Name() {
            return this.name;
        }

        public void A(string o) {
            this.name = o;
        }

        /// <summary>
        /// The queue is created here with this channel and the client, so Start and Stop only run
        /// or halt it.
        /// </summary>
        public Channel(ApiClient n) {
            this.client = n;
            this.queue = new UploadQueue(this, this.client);
        }

        public override void Start() {
            this.queue.Start();
        }

        public override void Stop() {
            if (null != this.queue) {
                this.queue.Stop();
            }
        }

        /// <summary>
        /// Incoming named items are only queued here; the queue handles them after Start has run
        /// it.
        /// </summary>
        public void Handle(INamed e) {
            this.queue.Enqueue2(e);
        }

        public void ReplyText(EventKind t, string x) {
            TextMessage action = new TextMessage {
                Text = x,
                Status = t
            };
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }

        public void ReplyOptions(EventKind t, ConnectionInfo x) {
            OptionsMessage action = new OptionsMessage {
                Options = x,
                Status = t
            };
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }

        public void ReplyEntries(EventKind t, ICollection<NetworkInfo> s) {
            EntriesMessage action = new EntriesMessage {
                Entries = s,
                Status = t
            };
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }

        /// <summary>
        /// Stores the response on the client as its last response before posting. Status 200 maps
        /// to None and any other code to Failed, for example 404 gives Failed.
        /// </summary>
        public void ReplyBody(ApiResponse r, string x) {
            this.client.LastResponse = r;
            EventKind ny = (r.GetStatusCode() == 200) ? EventKind.None : EventKind.Failed;
            BodyMessage action = new BodyMessage {
                Body = x,
                Status = ny
            };
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }

        public void ReplyDescriptor(EventKind t, ResponseInfo p) {
            DescriptorMessage action = new DescriptorMessage {
                Status = t,
                Descriptor = p
            };
            ((Dispatcher) this.GetService()).Post((IMessage) action);
        }

        /// <summary>
        /// Hashes the stream and sends its bytes with the name, value and info. The result stays
        /// None when an exception is caught and logged, for example when s is not a MemoryStream
        /// and the cast fails.
        /// </summary>
        internal EventKind Upload(string p, Stream s, long z, string q) {
            EventKind ny = EventKind.None;
            try {
                var f = new ResourceEvent(p) {
                    Fragment = ResourceEvent.FragmentKind.None,
                    Md5Hash = Checksum.Compute(s),
                    Value = z,
                    Info = q
                };
                // ToArray copies the whole buffer no matter where the stream position is, so
                // reading the stream for the checksum does not shorten the payload.
                byte[] c = ((MemoryStream) s).ToArray();

                ApiResponse a = this.client.SendAuthorized(f.GetName(), f, c);
                // An incomplete response gives Error. For a completed response, the status becomes
                // Failed when HasError returns false and stays None when it returns true.
                if (!a.IsCompleted()) {
                    ny = EventKind.Error;
                } else {
                    if (!a.HasError()) {
                        ny = EventKind.Failed;
                    }
                }
            } catch (Exception exception) {
                Log.Error(Text2.Messages2.UploadFailed(), exception);
            }
            return ny;
        }

        /// <summary>
        /// Both out values are set to null first, so they stay null on an exception or an
        /// incomplete response.
        /// </summary>
        internal EventKind Download(string o, long p, out Stream q, out string r) {
            EventKind ny = EventKind.None;
            q = null;
            r = null;
            try {
                var t = new ResourceEvent(o) {
                    Fragment = ResourceEvent.FragmentKind.None,
                    Value = p
                };
                ApiResponse a = this.client.Download(t.GetName(), t);
                if (!a.IsCompleted()) {
                    ny = EventKind.Error;
                } else if (!a.HasError()) {
                    // Only in this branch are the body bytes wrapped in a new MemoryStream and the
                    // content type header read; the status set here is Failed.
                    q = new MemoryStream(a.GetContent<byte[]>());
                    r = a.GetHeaders().Get(Text2.Messages2.ContentTypeHeader());
                    ny = EventKind.Failed;
                }
            } catch (Exception exception) {
                Log.Error(Text2.Messages2.DownloadFailed(), exception);
            }
            return ny;
        }
    }

    public sealed class ItemReceived : DataModel<ItemReceived> {
        public Severity Item;
        public object Tag;
    }

    /// <summary>
    /// Finds providers by their state string and posts received items.
    /// </summary>
    public sealed class ItemLookup : ServiceLocator<ItemLookup> {
        private readonly PlaceholderRecord record;
        private readonly IList<IPlayerController> providers;

        public ItemLookup(PlaceholderRecord e, IList<IPlayerController> n) {
            this.record = e;
            this.providers = n;
        }

        /// <summary>
        /// Scans the providers in list order and returns the first one whose GetState equals t
        /// under ordinal string equality. A null key throws ArgumentNullException, and no match
        /// throws NotSupportedException that includes the key.
        /// </summary>
        public IPlayerController FindProvider(string t) {
            if (t == null) {
                throw new ArgumentNullException(Text2.Messages2.KeyParamName());
            }
            foreach (IPlayerController j in this.providers) {
                if (j.GetState() == t) {
                    return j;
                }
            }
            throw new NotSupportedException(string.Format(Text2.Messages2.UnsupportedProvider(), t));
        }

        public void SendItem(Severity f, object g) {
            ((Dispatcher) this.GetService()).Post((IMessage) new ItemReceived { Item = f, Tag = g });
        }
    }

    public sealed class TypesRemoved : DataModel<TypesRemoved> {
        public ICollection<System.Type> Types;
    }

    public sealed class TypesAdded : DataModel<TypesAdded> {
        public ICollection<System.Type> Types;
    }

    public sealed class ReferenceAdded : DataModel<ReferenceAdded> {
        public IList<MappedEntry.ParentLink> References;
        public QuantifiedNode Target;
    }

    public sealed class TicksSet : DataModel<TicksSet> {
        public long Ticks;
    }

    public sealed class Refreshed : DataModel<Refreshed> {
    }

    /// <summary>
    /// Base for services that react to ObjectContext changes. Subclasses supply the three handlers,
    /// and the context must be set before Start for any callback to be registered.
    /// </summary>
    public abstract class TrackerBase : ServiceLocator<TrackerBase> {
        private ReportOptions store;
        private ObjectContext context;
        private Localizer cache;
        private Life.Model.IApplicationContext appContext;

        public ReportOptions Store() { return this.store; }
        public void A(ReportOptions o) { this.store = o; }

        public ObjectContext Context() { return this.context; }
        public void A(ObjectContext o) { this.context = o; }

        public Localizer Cache() { return this.cache; }
        public void A(Localizer o) { this.cache = o; }

        public Life.Model.IApplicationContext AppContext() { return this.appContext; }
        public void A(Life.Model.IApplicationContext o) { this.appContext = o; }

        public virtual void Refresh() {
            ((Dispatcher) this.GetService()).Post((IMessage) new Refreshed());
        }

        /// <summary>
        /// With no context set, Start registers nothing and Stop has nothing to remove.
        /// </summary>
        public override void Start() {
            if (this.Context() != null) {
                this.Context().Subscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnChanged));
            }
        }

        public override void Stop() {
            if (this.Context() != null) {
                // A new delegate for the same instance and method is passed to remove the one
                // added in Start.
                this.Context().Unsubscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnChanged));
            }
        }

        /// <summary>
        /// Attached goes to OnCreated, Detached to OnUpdated, and both Unlinked and Linked go to
        /// OnDeleted; any other kind is ignored.
        /// </summary>
        private void OnChanged(ObjectContext.ChangeKind a, ObjectContext.ChangeArgs o) {
            switch (a) {
                case ObjectContext.ChangeKind.Attached:
                    this.OnCreated(o);
                    break;

                case ObjectContext.ChangeKind.Detached:
                    this.OnUpdated(o);
                    break;

                case ObjectContext.ChangeKind.Unlinked:
                case ObjectContext.ChangeKind.Linked:
                    this.OnDeleted(o);
                    break;
            }
        }

        protected abstract void OnCreated(ObjectContext.ChangeArgs eventInfo);
        protected abstract void OnUpdated(ObjectContext.ChangeArgs eventInfo);
        protected abstract void OnDeleted(ObjectContext.ChangeArgs eventInfo);
    }
}

namespace App.Scenery {
    using Algorithms;
    using App.Threading;
    using Configuration;
    using global::Core;
    using Handlers;
    using Logging;
    using Models;
    using Nodes;
    using Sessions;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Watches an ObjectContext to collect added and removed entry types, to pass tick values on,
    /// and to keep a set of nodes whose bonus marks when they fall due against the context's total.
    /// </summary>
    public sealed class ItemTracker : ServiceLocator<ItemTracker>, IAudioSource {
        private ObjectContext context;
        private CacheStore cacheStore;
        private uint userId;
        private readonly object typeLock;
        private ItemBuffer<Type> addedTypes;
        private readonly ItemBuffer<QuantifiedNode> tracked;
        private ItemBuffer<Type> removedTypes;
        private static Func<QuantifiedNode, bool> trackableFilter;
        private readonly object syncLock;
        /// <summary>
        /// Computed once when the class is first used, from the ItemTracker type itself.
        /// </summary>
        public static readonly string TypeName = ServiceLocator<ItemTracker>.GetTypeName(typeof(ItemTracker));

        public ObjectContext GetClip() {
            return this.context;
        }

        private void SetClip(ObjectContext o) {
            this.context = o;
        }

        public CacheStore GetMixer() {
            return this.cacheStore;
        }

        private void SetMixer(CacheStore o) {
            this.cacheStore = o;
        }

        public uint GetVolume() {
            return this.userId;
        }

        private void SetVolume(uint o) {
            this.userId = o;
        }

        /// <summary>
        /// Both locks and all three buffers are created here, before any subscription can call into
        /// them from Start.
        /// </summary>
        public ItemTracker(ObjectContext dataStore, CacheStore directorySource, uint user) {
            this.addedTypes = new ItemBuffer<Type>();
            this.typeLock = new object();
            this.tracked = new ItemBuffer<QuantifiedNode>();
            this.removedTypes = new ItemBuffer<Type>();
            this.syncLock = new object();
            this.SetClip(dataStore);
            this.SetMixer(directorySource);
            this.SetVolume(user);
        }

        public void Refresh() {
            this.LoadTracked();
        }

        /// <summary>
        /// Registers three separate handlers, so each context change reaches the type, tracked and
        /// ticks handlers in turn.
        /// </summary>
        public override void Start() {
            this.GetClip().Subscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnTypeChanged));
            this.GetClip().Subscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnTrackedChanged));
            this.GetClip().Subscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnTicksChanged));
        }

        public override void Stop() {
            this.GetClip().Unsubscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnTypeChanged));
            this.GetClip().Unsubscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnTrackedChanged));
            this.GetClip().Unsubscribe(new Action<ObjectContext.ChangeKind, ObjectContext.ChangeArgs>(this.OnTicksChanged));
        }

        public void SendReference(IList<MappedEntry.ParentLink> p, QuantifiedNode q) {
            ((Dispatcher) this.GetService()).Post((IMessage) new ReferenceAdded { References = p, Target = q });
        }

        public void SendTicks(long n) {
            ((Dispatcher) this.GetService()).Post((IMessage) new TicksSet { Ticks = n });
        }

        public T Resolve<T>(ModelEntity p) where T : QuantifiedNode {
            return this.GetClip().Create<T>(p);
        }

        public T Fetch<T>() where T : QuantifiedNode {
            return this.GetClip().Fetch<T>();
        }

        public T Register<T>(T p) where T : QuantifiedNode {
            return this.GetClip().Add4<T>(p);
        }

        public void Notify(MessageBase o, string p) {
            if (o.GetParent() == this.GetClip()) {
                this.GetClip().ApplyState(o, p);
            }
        }

        /// <summary>
        /// Acts only on nodes whose parent is this tracker's context. It stamps the node with a
        /// value, hands it back to the context, and drops it from the tracked set.
        /// </summary>
        public void Schedule(QuantifiedNode l, int o = 0) {
            if (((MessageBase) l).GetParent() == this.GetClip()) {
                // The context total is treated as DateTime ticks; a negative or too large total
                // makes the DateTime constructor throw ArgumentOutOfRangeException when o is
                // positive.
                long z = this.GetClip().GetTotalBytes();
                // A positive o adds that many seconds, for example o = 30 adds 300,000,000 ticks.
                // Zero or a negative o keeps the current total.
                if (0 < o) {
                    DateTime dt = new DateTime(z);
                    DateTime dtEnd = dt.AddSeconds((double) o);
                    z = dtEnd.Ticks;
                }
                l.SetValue(z);
                this.GetClip().Add4(new QuantifiedNode[] { l });

                ItemBuffer<QuantifiedNode> trackedLock;
                // The tracked buffer itself is the lock object, as in every method that touches
                // it.
                Monitor.Enter(trackedLock = this.tracked);
                try {
                    this.tracked.Remove(l);
                } finally { 
                    Monitor.Exit(trackedLock);
                }
            }
        }

        /// <summary>
        /// Same parent check and removal from the tracked set as Schedule, but the node's value is
        /// left unchanged.
        /// </summary>
        public void Remove(QuantifiedNode l) {
            if (((MessageBase) l).GetParent() == this.GetClip()) {
                this.GetClip().Add4(l);
                ItemBuffer<QuantifiedNode> trackedLock;
                Monitor.Enter(trackedLock = this.tracked);
                try {
                    this.tracked.Remove(l);
                } finally { 
                    Monitor.Exit(trackedLock);
                }
            }
        }

        /// <summary>
        /// Only an Execute node in the Stale state is rescheduled at the current total; every other
        /// node is removed from tracking.
        /// </summary>
        public void Handle(QuantifiedNode p) {
            if ((p.GetKind() == ExecutionMode.Execute) && (p.GetBinding() == ObjectContext.LoadState.Stale)) {
                this.Schedule(p, 0);
            } else {
                this.Remove(p);
            }
        }

        /// <summary>
        /// Takes syncLock and keeps holding it after returning; IsPlaying releases it. Calls must
        /// pair on the same thread, because Monitor.Exit throws SynchronizationLockException when
        /// the caller does not own the lock.
        /// </summary>
        public bool IsMuted() {
            Monitor.Enter(this.syncLock);
            return true;
        }

        public bool IsPlaying() {
            Monitor.Exit(this.syncLock);
            return true;
        }

        /// <summary>
        /// First commits every container in the context, then posts the collected type changes.
        /// </summary>
        public void Play() {
            foreach (IEntityContainer ju in ((KeyedCollectionBase<IEntityContainer>) this.GetClip()).Items()) {
                ju.Commit();
            }
            object locker;
            Monitor.Enter(locker = this.typeLock);
            try {
                // A buffer is posted only if it has entries, and it is then replaced rather than
                // cleared, so the read-only wrapper in the message keeps its contents.
                if (0 < this.addedTypes.Count) {
                    TypesAdded added = new TypesAdded {
                        Types = new ReadOnlyList2<Type>(this.addedTypes)
                    };
                    ((Dispatcher) this.GetService()).Post((IMessage) added);
                    this.addedTypes = new ItemBuffer<Type>();
                }
                if (0 < this.removedTypes.Count) {
                    TypesRemoved removed = new TypesRemoved {
                        Types = new ReadOnlyList2<Type>(this.removedTypes)
                    };
                    ((Dispatcher) this.GetService()).Post((IMessage) removed);
                    this.removedTypes = new ItemBuffer<Type>();
                }
            } finally {
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// Only Attached changes (a value set) pass, and only for a target whose Depth equals the
        /// user id given to the constructor, in Primary mode, whose entry type is exactly the
        /// target's runtime type. State is unboxed as long, so any other boxed type throws
        /// InvalidCastException.
        /// </summary>
        private void OnTicksChanged(ObjectContext.ChangeKind a, ObjectContext.ChangeArgs o) {
            if ((a == ObjectContext.ChangeKind.Attached) && ((o.Target.Depth == this.GetVolume()) && ((o.Mode == Keycode.Primary) && (o.EntryType == o.Target.GetType())))) {
                long n = (long) o.State;
                this.SendTicks(n);
            }
        }

        private void OnTypeChanged(ObjectContext.ChangeKind dataChanged_type, ObjectContext.ChangeArgs o) {
            object locker;
            Monitor.Enter(locker = this.typeLock);
            try {
                // Attached entries go to the added buffer and every other change kind to the
                // removed buffer; duplicate types are kept until Play posts them.
                ItemBuffer<Type> a = (dataChanged_type == ObjectContext.ChangeKind.Attached) ? this.addedTypes : this.removedTypes;
                a.Add(o.EntryType);
            } finally {
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// Writes the context total atomically, so readers on other threads never see a partly
        /// written long.
        /// </summary>
        public void SetTicks(long l) {
            Interlocked.Exchange(ref this.GetClip().TotalBytes, l);
        }

        /// <summary>
        /// Null nodes and StatisticsRecord nodes are skipped. A t of zero or less falls back to the
        /// current context total, for example t = 0 with a total of 500 sets the bonus to 500.
        /// </summary>
        public void Stamp(QuantifiedNode l, long t = 0L) {
            if ((null == l) || (l is StatisticsRecord)) {
                return;
            }
            if (0L >= t) {
                t = this.GetClip().GetTotalBytes();
            }
            l.SetBonus(t);
        }

        /// <summary>
        /// due is always a new non-null list. Due nodes are copied out but stay in the tracked set
        /// until Schedule, Remove or an unlink takes them out.
        /// </summary>
        public bool TakeTracked(out List<QuantifiedNode> due) {
            due = new List<QuantifiedNode>();
            object trackedLock;
            Monitor.Enter(trackedLock = this.tracked);
            try {
                if (0 < this.tracked.Count) {
                    List<QuantifiedNode> lts = due;
                    ItemBuffer<QuantifiedNode> list = this.tracked;
                    // Keeps nodes whose bonus is at or below the context total, for example bonus
                    // 100 with a total of 150 is due and bonus 200 is not.
                    lts.AddRange(Enumerables.Where<QuantifiedNode>(list, new Func<QuantifiedNode, bool>(this.IsDue)));
                    return (0 < due.Count);
                }
            } finally {
                Monitor.Exit(trackedLock);
            }
            return false;
        }

        /// <summary>
        /// Adds every trackable node from the context indexes that is not tracked yet to the
        /// current tracked set without clearing it first. The filter delegate is cached in a
        /// static field on first use.
        /// </summary>
        private void LoadTracked() {
            object trackedLock;
            Monitor.Enter(trackedLock = this.tracked);
            try {
                LtListDescriptor1 indexes = this.GetClip().Indexes();
                if (trackableFilter == null) {
                    trackableFilter = new Func<QuantifiedNode, bool>(ItemTracker.IsTrackable);
                }
                foreach (QuantifiedNode l in Enumerables.Where<QuantifiedNode>(indexes, trackableFilter)) {
                    if (!this.tracked.Contains(l)) {
                        this.tracked.Add(l);
                    }
                }
            } finally {
                Monitor.Exit(trackedLock);
            }
        }

        /// <summary>
        /// Attached adds a node with a positive bonus that is not a StatisticsRecord, the same rule
        /// IsTrackable applies in LoadTracked. Unlinked and Linked remove the node, and Detached
        /// leaves the set unchanged.
        /// </summary>
        private void OnTrackedChanged(ObjectContext.ChangeKind dataChanged_type, ObjectContext.ChangeArgs o) {
            QuantifiedNode target = o.Target;
            switch (dataChanged_type) {
                case ObjectContext.ChangeKind.Attached:
                    if ((target != null) && ((target.GetBonus() > 0L) && !(target is StatisticsRecord))) {
                        object trackedLock;
                        Monitor.Enter(trackedLock = this.tracked);
                        try {
                            // The change comes once per type of the node; it is tracked once.
                            if (!this.tracked.Contains(target)) {
                                this.tracked.Add(target);
                            }
                        } finally {
                            Monitor.Exit(trackedLock);
                        }
                    }
                    break;

                case ObjectContext.ChangeKind.Unlinked:
                case ObjectContext.ChangeKind.Linked: {
                    object trackedLock;
                    Monitor.Enter(trackedLock = this.tracked);
                    try {
                        this.tracked.Remove(target);
                    } finally {
                        Monitor.Exit(trackedLock);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the total at each call, so a concurrent SetTicks can change the result between
        /// nodes within one TakeTracked pass.
        /// </summary>
        private bool IsDue(QuantifiedNode l) {
            return (l.GetBonus() <= this.GetClip().GetTotalBytes());
        }

        /// <summary>
        /// A bonus of 0 or less marks a node that is not scheduled, and StatisticsRecord nodes are
        /// never tracked.
        /// </summary>
        private static bool IsTrackable(QuantifiedNode l) {
            return ((0L < l.GetBonus()) && !(l is StatisticsRecord));
        }
    }
}
