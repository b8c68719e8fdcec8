/*
 * Defines serializable model records (protobuf contracts with JSON property names) that keep
 * numeric fields and ID arrays, and turn those IDs into live objects on first use through an
 * owner's sections. TimedRecord and NodeGroup2 attach to an ObjectContext in a fixed order: look
 * up a backing entity by Depth (giving up if it is missing), set the parent, bind the entity, then
 * register with a descriptor and with the context's indexes. Query turns a context into a number
 * by summing or evaluating the sizes of its targets and keyed containers, optionally filtered by
 * groups and allowed categories. Accepts then tests that number against an inclusive
 * Minimum..Maximum range and combines the results of child queries. ValueRange keeps two bounds
 * and resolves its parent, next and entry links from ID fields the first time they are asked for.
 */
namespace Nodes {
    /// <summary>
    /// Record with start, offset, length, ticks, revision, version, an optional active flag and two
    /// uint ID lists. Each scalar has an internal serialized property with a silent setter, plus a
    /// public getter and a public Set method that also notifies the parent context.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public sealed class TimedRecord : global::Handlers.QuantifiedNode {
        private global::Handlers.Structure container;
        /// <summary>
        /// The DefaultValue here must equal the field's initializer (long.MinValue) so that an
        /// unset Start and the serializer's notion of "default" agree.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(109)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P109")]
        [global::System.ComponentModel.DefaultValueAttribute(-9223372036854775808L)]
        internal long Start {
            get {
                return start;
            }
            set {
                start = value;
            }
        }
        public long GetStart() {
            return this.Start;
        }
        /// <summary>
        /// Only this method notifies; assigning the Start property directly changes the field with
        /// no event. The event carries ChangeKind.Attached, this record's binding types, the record
        /// itself, key kF and the new value. With no parent the null-conditional skips the event
        /// and only the field changes.
        /// </summary>
        public void SetValue(long o) {
            this.Start = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kF, o);
        }
        private long start = -9223372036854775808L;
        [global::ProtoBuf.ProtoMemberAttribute(110)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P110")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal long Offset {
            get {
                return offset;
            }
            set {
                offset = value;
            }
        }
        public long GetOffset() {
            return this.Offset;
        }
        /// <summary>
        /// Same pattern as SetValue, but it writes Offset and reports key kf, which differs from kF
        /// only in case, so the two must not be swapped.
        /// </summary>
        public void SetBonus(long o) {
            this.Offset = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kf, o);
        }
        [global::ProtoBuf.ProtoMemberAttribute(121)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P121")]
        [global::System.ComponentModel.DefaultValueAttribute(default(string))]
        internal bool? IsActive {
            get {
                return isActive;
            }
            set {
                isActive = value;
            }
        }
        private bool? isActive = default(bool?);
        public bool? GetIsActive() {
            return this.IsActive;
        }
        /// <summary>
        /// Null is a legal value here and is passed on unchanged in the change event under key kJ.
        /// </summary>
        public void SetIsActive(bool? o) {
            this.IsActive = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kJ, o);
        }
        [global::ProtoBuf.ProtoMemberAttribute(122)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P122")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal uint Version {
            get {
                return version;
            }
            set {
                version = value;
            }
        }
        public uint GetVersion() {
            return this.Version;
        }
        /// <summary>
        /// Writes Version and reports it under key kj.
        /// </summary>
        public void SetVersion(uint o) {
            this.Version = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kj, o);
        }
        [global::ProtoBuf.ProtoMemberAttribute(124)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P124")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal long Length {
            get {
                return length;
            }
            set {
                length = value;
            }
        }
        public long GetLength() {
            return this.Length;
        }
        /// <summary>
        /// Writes Length and reports it under key kk; Length also drives GetNode, which is true
        /// only for a positive length.
        /// </summary>
        public void SetLength(long o) {
            this.Length = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kk, o);
        }
        /// <summary>
        /// Creates the SynchronizedList wrapper around the labels list once, under a lock on that
        /// list, so concurrent first callers share one wrapper. The Labels setter clears the
        /// wrapper, so a wrapper obtained earlier keeps pointing at the replaced list.
        /// </summary>
        public System.Collections.Generic.ICollection<uint> GetLabelSet() {
            lock (labels) {
                if (labelSet == null) {
                    labelSet = new global::Core.SynchronizedList<uint>(this, this.labels);
                }
            }
            return this.labelSet;
        }
        [global::ProtoBuf.ProtoMemberAttribute(125)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P125")]
        [global::System.ComponentModel.DefaultValueAttribute(default(string))]
        internal global::System.Collections.Generic.List<uint> Labels {
            get {
                lock (labels) {
                    if (labelSet == null) {
                        labelSet = new global::Core.SynchronizedList<uint>(this, this.labels);
                    }
                }
                // The serialized value is what the wrapper's GetChangesFrom yields against a fresh
                // empty list, not the backing list object itself.
                return this.labelSet.GetChangesFrom(new global::System.Collections.Generic.List<uint>());
            }
            set {
                // Null input is replaced by an empty list so the wrapper is never built over null.
                // The wrapper is cleared so that the next access wraps the new list.
                lock (labels) {
                    if (value != null)
                        labels = value;
                    else
                        labels = new global::System.Collections.Generic.List<uint>();
                    // Without this reset, GetLabelSet would keep returning a wrapper over the old
                    // list after deserialization replaces it.
                    labelSet = null;
                }
            }
        }
        [global::ProtoBuf.ProtoMemberAttribute(171)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P171")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal long Ticks {
            get {
                return ticks;
            }
            set {
                ticks = value;
            }
        }
        public long GetTicks() {
            return this.Ticks;
        }
        /// <summary>
        /// Writes Ticks and reports key Lb.
        /// </summary>
        public void SetTicks(long o) {
            this.Ticks = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Lb, o);
        }
        /// <summary>
        /// Same lazy, lock-guarded wrapping as GetLabelSet, applied to the tags list. The Tags
        /// setter resets it in the same way.
        /// </summary>
        public System.Collections.Generic.ICollection<uint> GetTagSet() {
            lock (tags) {
                if (tagSet == null) {
                    tagSet = new global::Core.SynchronizedList<uint>(this, this.tags);
                }
            }
            return this.tagSet;
        }
        [global::ProtoBuf.ProtoMemberAttribute(176)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P176")]
        [global::System.ComponentModel.DefaultValueAttribute(default(string))]
        internal global::System.Collections.Generic.List<uint> Tags {
            get {
                lock (tags) {
                    if (tagSet == null) {
                        tagSet = new global::Core.SynchronizedList<uint>(this, this.tags);
                    }
                }
                // As with Labels, the serialized tags come from GetChangesFrom against an empty
                // list.
                return this.tagSet.GetChangesFrom(new global::System.Collections.Generic.List<uint>());
            }
            set {
                // Null becomes an empty list and the cached wrapper is dropped, so GetTagSet
                // rebuilds over the new list.
                lock (tags) {
                    if (value != null)
                        tags = value;
                    else
                        tags = new global::System.Collections.Generic.List<uint>();
                    tagSet = null;
                }
            }
        }
        [global::ProtoBuf.ProtoMemberAttribute(199)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P199")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal long Revision {
            get {
                return revision;
            }
            set {
                revision = value;
            }
        }
        public long GetRevision() {
            return this.Revision;
        }
        /// <summary>
        /// Writes Revision and reports key Lm.
        /// </summary>
        public void SetRevision(long o) {
            this.Revision = o;
            ((global::Sessions.MessageBase)this).GetParent()?.RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Lm, o);
        }
        private long offset;
        private uint version;
        private long length;
        private long ticks;
        private global::System.Collections.Generic.List<uint> labels = new global::System.Collections.Generic.List<uint>();
        private global::Core.SynchronizedList<uint> labelSet;
        private long revision;
        private global::Core.SynchronizedList<uint> tagSet;
        private global::System.Collections.Generic.List<uint> tags = new global::System.Collections.Generic.List<uint>();
        /// <summary>
        /// Held separately from the parent reached through the MessageBase cast; only GetParent and
        /// SetParent of this class touch it.
        /// </summary>
        private global::Core.IRequestHandler parent;
        private global::Core.Quality context;
        internal TimedRecord() {
        }
        /// <summary>
        /// Example: with Depth 0 there is no lookup and no entity is bound, but the parent is set
        /// and the record is registered. With Depth 7 and no structure 7 in Section18, the method
        /// returns before setting anything, so the record stays detached and unregistered.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext o) {
            if (o != null) {
                global::Handlers.Structure capacity = null;
                if (0u < ((global::Sessions.MessageBase)this).Depth) {
                    capacity = o.Store.Section18().Find(((global::Sessions.MessageBase)this).Depth);
                    if (capacity == null)
                        return;
                }

                ((global::Sessions.MessageBase)this).SetParent(o);
                // An entity is bound only for positive Depth; in that case capacity is known to be
                // non-null because of the early return above.
                if (0u < ((global::Sessions.MessageBase)this).Depth && o != null)
                    base.SetEntity(capacity);
                this.Describe().Register(this);
                o.Indexes().Register(this);
            }
        }
        /// <summary>
        /// Always reports the Stale load state, whatever the record holds.
        /// </summary>
        internal override global::Core.ObjectContext.LoadState GetBinding() {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        /// <summary>
        /// One static array is shared by all instances and handed out by reference in every change
        /// event; it lists the base type first, then this type.
        /// </summary>
        private static global::System.Type[] bindingTypes = new global::System.Type[] {typeof(global::Handlers.QuantifiedNode), typeof(global::Nodes.TimedRecord)};
        internal override global::System.Type[] GetBindingTypes() {
            return bindingTypes;
        }
        /// <summary>
        /// Caches the entity cast to Structure on first use; a null entity leaves the cache empty
        /// so later calls retry. An entity of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public global::Handlers.Structure GetContainer() {
            if (this.container == null) {
                this.container = (global::Handlers.Structure)this.entity;
            }
            return this.container;
        }
        /// <summary>
        /// Returns null when the record has no parent, so callers such as Attach depend on
        /// SetParent having run first.
        /// </summary>
        public global::Models.NLListDescriptor39 Describe() {
            return ((global::Sessions.MessageBase)this).GetParent()?.Segments();
        }
        /// <summary>
        /// True only for Length above zero; both 0 and negative lengths give false.
        /// </summary>
        public bool GetNode() {
            return 0L < this.GetLength();
        }
        /// <summary>
        /// Returns the IRequestHandler set through SetParent, not the context parent used by
        /// Describe and the Set methods.
        /// </summary>
        public global::Core.IRequestHandler GetParent() {
            return this.parent;
        }
        internal void SetParent(global::Core.IRequestHandler o) {
            this.parent = o;
        }
        public global::Core.Quality GetKind() {
            return this.context;
        }
        internal void SetContext(global::Core.Quality o) {
            this.context = o;
        }
        /// <summary>
        /// Appends Start, Offset, the joined labels, the joined tags, Length and IsActive using a
        /// format string and a separator from Messages2. Calling it creates the label and tag
        /// wrappers if they do not exist yet.
        /// </summary>
        public override string ToString() {
            return base.ToString() + string.Format(global::Text2.Messages2.aED(), new object[] {this.GetStart(), this.GetOffset(), global::Behaviors.CollectionExtensions.Join(this.GetLabelSet(), global::Text2.Messages2.Cq()), global::Behaviors.CollectionExtensions.Join(this.GetTagSet(), global::Text2.Messages2.Cq()), this.GetLength(), this.GetIsActive()});
        }
    }
    /// <summary>
    /// Group of QuantifiedNode members drawn from two sources: members loaded from serialized
    /// MemberIds, and members held directly. Contains2 and GetKind treat both sources together.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    [global::ProtoBuf.ProtoIncludeAttribute(10017, typeof(global::AnimationData.SecondaryItem))]
    public class NodeGroup2 : global::Handlers.QuantifiedNode {
        private global::Core.BoundCollection<global::Handlers.QuantifiedNode> directMembers;
        /// <summary>
        /// Despite its name, this returns the lazily created collection of directly held members,
        /// bound to this group.
        /// </summary>
        public global::Core.BoundCollection<global::Handlers.QuantifiedNode> GetParent() {
            if (this.directMembers == null) {
                this.directMembers = new global::Core.BoundCollection<global::Handlers.QuantifiedNode>(this);
            }
            return this.directMembers;
        }
        private global::Handlers.ReferenceSet referenceSet;
        [global::ProtoBuf.ProtoMemberAttribute(36)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P36")]
        [global::System.ComponentModel.DefaultValueAttribute(default(string))]
        internal uint[] MemberIds {
            // Reading MemberIds first forces Describe to load the loaded-member collection, then
            // copies its IDs back into the field. An empty result becomes null, so an empty group
            // serializes with no member IDs.
            get {
                memberIds = this.Describe().GetIds();
                if (memberIds.Length == 0)
                    return null;
                return memberIds;
            }
            set {
                // A value set here only affects membership if Describe has not yet built its
                // collection; after that, LoadIds is not called again.
                memberIds = value;
            }
        }
        private uint[] memberIds = new uint[0];
        /// <summary>
        /// Caches the entity cast to ReferenceSet on first use; Query.IsInGroup compares this value
        /// with the query's Groups.
        /// </summary>
        public global::Handlers.ReferenceSet GetNode() {
            if (this.referenceSet == null) {
                this.referenceSet = (global::Handlers.ReferenceSet)this.entity;
            }
            return this.referenceSet;
        }
        /// <summary>
        /// Built once from memberIds, so the field must be filled (for example by deserialization)
        /// before the first call.
        /// </summary>
        public global::Core.BoundCollection<global::Handlers.QuantifiedNode> Describe() {
            if (this.loadedMembers == null) {
                this.loadedMembers = new global::Core.BoundCollection<global::Handlers.QuantifiedNode>(this);
                this.loadedMembers.LoadIds(this.memberIds);
            }
            return this.loadedMembers;
        }
        /// <summary>
        /// Returns the Ranks descriptor of the context parent, or null without a parent; Attach
        /// registers the group there, and Query.IsInGroup reads active groups from it.
        /// </summary>
        public global::Models.NlListDescriptor6 GetContainer() {
            return ((global::Sessions.MessageBase)this).GetParent()?.Ranks();
        }
        internal override global::Core.ObjectContext.LoadState GetBinding() {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        private static global::System.Type[] bindingTypes = new global::System.Type[] {typeof(global::Handlers.QuantifiedNode), typeof(global::Nodes.NodeGroup2)};
        internal override global::System.Type[] GetBindingTypes() {
            return bindingTypes;
        }
        /// <summary>
        /// A null node is never contained. Loaded members are checked before direct members.
        /// </summary>
        public bool Contains2(global::Handlers.QuantifiedNode o) {
            return o != null && (this.Describe().Contains(o) || this.GetParent().Contains(o));
        }
        /// <summary>
        /// Builds a new concatenated view over the loaded and direct members on every call rather
        /// than caching one.
        /// </summary>
        public System.Collections.Generic.ICollection<global::Handlers.QuantifiedNode> GetKind() {
            return new global::Algorithms.ConcatenatedCollection<global::Handlers.QuantifiedNode>(new global::System.Collections.Generic.IEnumerable<global::Handlers.QuantifiedNode>[] {this.Describe(), this.GetParent()});
        }
        private global::Core.BoundCollection<global::Handlers.QuantifiedNode> loadedMembers;
        internal NodeGroup2() {
        }
        /// <summary>
        /// Same order as TimedRecord.Attach, but the entity is looked up in Section4 as a
        /// ReferenceSet and the group registers with the Ranks descriptor.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext o) {
            if (o != null) {
                global::Handlers.ReferenceSet capacity = null;
                if (0u < ((global::Sessions.MessageBase)this).Depth) {
                    capacity = o.Store.Section4().Find(((global::Sessions.MessageBase)this).Depth);
                    if (capacity == null)
                        return;
                }

                ((global::Sessions.MessageBase)this).SetParent(o);
                if (0u < ((global::Sessions.MessageBase)this).Depth && o != null)
                    base.SetEntity(capacity);
                this.GetContainer().Register(this);
                o.Indexes().Register(this);
            }
        }
    }
}
namespace Handlers {
    /// <summary>
    /// Requirement node that measures an ObjectContext and accepts it when the measure falls in an
    /// inclusive range. It combines child queries according to Mandatory and can be short-circuited
    /// by a cached answer.
    /// </summary>
    [global::ProtoBuf.ProtoIncludeAttribute(10040, typeof(global::Nodes.GroupRecord))]
    [global::ProtoBuf.ProtoContractAttribute()]
    public class Query : global::Sessions.RequirementNode {
        private uint limit;
        [global::ProtoBuf.ProtoMemberAttribute(114)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P114")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        public uint Limit {
            get {
                return limit;
            }
            internal set {
                limit = value;
            }
        }
        /// <summary>
        /// Resolved once with double-checked locking. IDs that Section1 cannot find are skipped, so
        /// the list can be shorter than TargetIds, and null TargetIds gives an empty list. Later
        /// changes to TargetIds do not rebuild it.
        /// </summary>
        public System.Collections.Generic.ICollection<global::Sessions.RequirementNode> Targets() {
            if ((object) targets == null) {
                lock (syncLock) {
                    if ((object) targets == null) {
                        int num = this.TargetIds != null ? this.TargetIds.Length : 0;
                        global::Algorithms.ItemBuffer<global::Sessions.RequirementNode> instance = new global::Algorithms.ItemBuffer<global::Sessions.RequirementNode>(num);
                        for (int index = 0; index < num; ++index) {
                            // The cast to ModelEntity selects the owning ReportOptions; this
                            // class's own GetOwner returns Section8 instead.
                            global::Sessions.RequirementNode x = ((global::Core.ModelEntity)this).GetOwner().Section1().Find(this.TargetIds[index]);
                            if (x != null)
                                instance.Add(x);
                        }
                        this.targets = new global::Algorithms.ReadOnlyList2<global::Sessions.RequirementNode>(instance);
                    }
                }
            }
            return this.targets;
        }
        private System.Collections.Generic.ICollection<global::Sessions.RequirementNode> targets;
        [global::ProtoBuf.ProtoMemberAttribute(115)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P115")]
        internal uint[] TargetIds {
            private get {
                return targetIds;
            }
            set {
                targetIds = value;
            }
        }
        private uint[] targetIds;
        internal Query() {
        }
        /// <summary>
        /// SetOwner must run first, because GetOwner reads Section8 through the owner just set. The
        /// query then registers in both Section8 and Section1.
        /// </summary>
        internal override void AttachTo(global::Core.ReportOptions o) {
            if (o != null) {
                ((global::Core.ModelEntity)this).SetOwner(o);
                this.GetOwner().SetHandle(this);
                o.Section1().SetHandle(this);
            }
        }
        /// <summary>
        /// Same lazy, lock-guarded resolution as Targets, but it looks up Query objects in
        /// Section8, the table this query registers in.
        /// </summary>
        public System.Collections.Generic.ICollection<Query> Children() {
            if ((object) children == null) {
                lock (syncLock) {
                    if ((object) children == null) {
                        int num = this.ChildIds != null ? this.ChildIds.Length : 0;
                        System.Collections.Generic.List<Query> objList = new System.Collections.Generic.List<Query>(num);
                        for (int index = 0; index < num; ++index) {
                            Query x = ((global::Core.ModelEntity)this).GetOwner().Section8().Find(this.ChildIds[index]);
                            if (x != null)
                                objList.Add(x);
                        }
                        this.children = new global::Algorithms.ReadOnlyList2<Query>(objList);
                    }
                }
            }
            return this.children;
        }
        private System.Collections.Generic.ICollection<Query> children;
        [global::ProtoBuf.ProtoMemberAttribute(127)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P127")]
        internal uint[] ChildIds {
            private get {
                return childIds;
            }
            set {
                childIds = value;
            }
        }
        private uint[] childIds;
        /// <summary>
        /// Resolves GroupIds to ReferenceSet entries in Section4, the same section NodeGroup2
        /// entities come from, so IsInGroup can compare them.
        /// </summary>
        public System.Collections.Generic.ICollection<global::Handlers.ReferenceSet> Groups() {
            if ((object) groups == null) {
                lock (syncLock) {
                    if ((object) groups == null) {
                        int num = this.GroupIds != null ? this.GroupIds.Length : 0;
                        global::Algorithms.ItemBuffer<global::Handlers.ReferenceSet> instance = new global::Algorithms.ItemBuffer<global::Handlers.ReferenceSet>(num);
                        for (int index = 0; index < num; ++index) {
                            global::Handlers.ReferenceSet x = ((global::Core.ModelEntity)this).GetOwner().Section4().Find(this.GroupIds[index]);
                            if (x != null)
                                instance.Add(x);
                        }
                        this.groups = new global::Algorithms.ReadOnlyList2<global::Handlers.ReferenceSet>(instance);
                    }
                }
            }
            return this.groups;
        }
        private System.Collections.Generic.ICollection<global::Handlers.ReferenceSet> groups;
        [global::ProtoBuf.ProtoMemberAttribute(177)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P177")]
        internal uint[] GroupIds {
            private get {
                return groupIds;
            }
            set {
                groupIds = value;
            }
        }
        private uint[] groupIds;
        /// <summary>
        /// With Maximum at long.MaxValue and Minimum at long.MinValue by default, an unconfigured
        /// query accepts every measured value.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(126)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P126")]
        [global::System.ComponentModel.DefaultValueAttribute(9223372036854775807L)]
        public long Maximum {
            get {
                return maximum;
            }
            internal set {
                maximum = value;
            }
        }
        private long maximum = 9223372036854775807L;
        [global::ProtoBuf.ProtoMemberAttribute(112)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P112")]
        public global::System.Collections.Generic.List<uint> Keys {
            get {
                return keys;
            }
            internal set {
                keys = value;
            }
        }
        private global::System.Collections.Generic.List<uint> keys = new global::System.Collections.Generic.List<uint>();
        [global::ProtoBuf.ProtoMemberAttribute(128)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P128")]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool? Exclude {
            get {
                return exclude;
            }
            internal set {
                exclude = value;
            }
        }
        private bool? exclude = false;
        [global::ProtoBuf.ProtoMemberAttribute(129)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P129")]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool? Mandatory {
            get {
                return mandatory;
            }
            internal set {
                mandatory = value;
            }
        }
        private bool? mandatory = false;
        [global::ProtoBuf.ProtoMemberAttribute(184)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P184")]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool? Partial {
            get {
                return partial;
            }
            internal set {
                partial = value;
            }
        }
        private bool? partial = false;
        /// <summary>
        /// Category values a node must have when HasAllowedCategory is part of the filter; an empty
        /// buffer turns off category filtering.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(192)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P192")]
        public global::Algorithms.ItemBuffer<uint> AllowedIds {
            get {
                return allowedIds;
            }
            internal set {
                allowedIds = value;
            }
        }
        private global::Algorithms.ItemBuffer<uint> allowedIds = new global::Algorithms.ItemBuffer<uint>();
        private long minimum = -9223372036854775808L;
        [global::ProtoBuf.ProtoMemberAttribute(113)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P113")]
        [global::System.ComponentModel.DefaultValueAttribute(-9223372036854775808L)]
        public long Minimum {
            get {
                return minimum;
            }
            internal set {
                minimum = value;
            }
        }
        /// <summary>
        /// When set, Accepts returns this value at once, without evaluating or consulting children.
        /// </summary>
        private bool? cached;
        internal bool? HasModelType() {
            return this.cached;
        }
        internal void SetCached(bool? o) {
            this.cached = o;
        }
        public override global::System.Type GetModelType() {
            return null;
        }
        /// <summary>
        /// Returns the Section8 table of the owner, or null when no owner is set yet.
        /// </summary>
        public global::Models.SoundTable GetOwner() {
            return ((global::Core.ModelEntity)this).GetOwner()?.Section8();
        }
        /// <summary>
        /// A null context throws before the cached value is checked.
        /// </summary>
        public bool Accepts(global::Core.ObjectContext o, global::System.Func<Query, long> p = null) {
            if (o == null)
                throw new global::System.ArgumentNullException(global::Text2.Messages2.TS());
            if (this.HasModelType().HasValue)
                return this.HasModelType().Value;
            // When p is given, it is called once per query, so every child receives p(child)
            // rather than the parent's value. Without p, Evaluate gets long.MinValue.
            long num3 = this.Evaluate(o, p != null ? p(this) : long.MinValue);
            // Inclusive on both ends. Example: with Minimum 10 and Maximum 20, a measure of 10 or
            // 20 passes, and 21 fails.
            bool flag = num3 >= this.Minimum && !(num3 > this.Maximum);
            // Children are consulted only when the range check passed. With Mandatory true, the
            // first accepting child gives true and stops the loop; a rejecting child sets false
            // and the loop continues, so one accepting child is enough. With Mandatory false, the
            // first rejecting child gives false and stops, so every child must accept. With
            // Mandatory null, no branch matches: every child is still evaluated, but the flag
            // stays true.
            if (flag && 0 < this.Children().Count) {
                foreach (Query child in this.Children()) {
                    bool accepted = child.Accepts(o, p);
                    if (accepted && this.Mandatory == true) {
                        flag = true;
                        break;
                    }
                    if (!accepted && this.Mandatory == true) {
                        flag = false;
                        continue;
                    }
                    if (!accepted && this.Mandatory == false) {
                        flag = false;
                        break;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// Category jk short-circuits to 0. That value still has to pass the Minimum..Maximum check
        /// in Accepts.
        /// </summary>
        public long Evaluate(global::Core.ObjectContext o, long p = -9223372036854775808L) {
            if (((global::Core.ModelEntity)this).Category == global::Core.ShortcutKey.jk) {
                return 0L;
            }
            global::System.Collections.Generic.ICollection<global::Sessions.RequirementNode> collection = this.Targets();
            global::System.Collections.Generic.List<uint> uintList = this.Keys;
            // With no keys and no targets the measure is long.MinValue, which passes Accepts only
            // while Minimum keeps its default.
            if (uintList.Count == 0 && collection.Count == 0)
                return long.MinValue;
            long num1 = 0;
            System.Func<global::Handlers.QuantifiedNode, bool> func1 = null;
            // Filter choice: groups only uses IsInGroup, allowed categories only uses
            // HasAllowedCategory, both uses IsInGroupAndAllowed, and neither leaves the filter
            // null so no node is excluded.
            if (0 < this.Groups().Count && this.AllowedIds.Count == 0) {
                func1 = this.IsInGroup;
            } else {
                if (this.Groups().Count == 0 && 0 < this.AllowedIds.Count)
                    func1 = this.HasAllowedCategory;
                else if (0 < this.Groups().Count && 0 < this.AllowedIds.Count)
                    func1 = this.IsInGroupAndAllowed;
            }
            // A positive Limit gathers all candidate nodes into one lazy concatenation and hands
            // it, filtered if a filter exists, to FilterEvaluator together with p. A zero Limit
            // sums per-source measures instead and ignores p.
            if (0u < this.Limit) {
                global::Algorithms.ConcatEnumerable<global::Handlers.QuantifiedNode> d = new global::Algorithms.ConcatEnumerable<global::Handlers.QuantifiedNode>(4);
                if (0 < collection.Count) {
                    foreach (global::Sessions.RequirementNode lw in collection) {
                        System.Collections.Generic.ICollection<global::Handlers.QuantifiedNode> local = o.Indexes().GetGroupByKey(lw, true);
                        d.AddSources(new global::System.Collections.Generic.IEnumerable<global::Handlers.QuantifiedNode>[] {local});
                    }
                }
                if (0 < uintList.Count) {
                    foreach (uint o1 in uintList) {
                        // Each key must resolve to a container in the context; the result is
                        // dereferenced directly, so a missing key ends the call with
                        // NullReferenceException.
                        global::Sessions.IEntityContainer k = ((global::Sessions.KeyedCollectionBase<global::Sessions.IEntityContainer>) o).Find(new global::Sessions.NodeId(o1));
                        // Partial decides the argument to A; a null Partial counts as false.
                        System.Collections.Generic.IEnumerable<global::Handlers.QuantifiedNode> enumerable = k.A(this.Partial == true);
                        d.AddSources(new global::System.Collections.Generic.IEnumerable<global::Handlers.QuantifiedNode>[] {enumerable});
                    }
                }
                num1 = global::Core.FilterEvaluator.Evaluate(this, func1 != null ? global::Algorithms.Enumerables.H<global::Handlers.QuantifiedNode>(d, func1) : (global::System.Collections.Generic.IEnumerable<global::Handlers.QuantifiedNode>) d, p);
            } else {
                // Example with Limit 0 and no filter: targets measuring 3 and 5 plus one key
                // container of size 7 give 15.
                if (0 < collection.Count) {
                    foreach (global::Sessions.RequirementNode lw in collection)
                        num1 += o.MeasureSize(lw, true, func1);
                }
                if (0 < uintList.Count) {
                    // Without a filter, each key contributes its container's GetSize. With a
                    // filter, it contributes what Enumerables.d yields for the container's nodes
                    // under that filter.
                    if (func1 == null) {
                        foreach (uint o1 in uintList)
                            num1 += ((global::Core.IResourceInfo) ((global::Sessions.KeyedCollectionBase<global::Sessions.IEntityContainer>) o).Find(new global::Sessions.NodeId(o1))).GetSize();
                    } else {
                        foreach (uint o1 in uintList) {
                            long local1 = num1;
                            global::Sessions.IEntityContainer local2 = ((global::Sessions.KeyedCollectionBase<global::Sessions.IEntityContainer>) o).Find(new global::Sessions.NodeId(o1));
                            num1 = local1 + global::Algorithms.Enumerables.d<global::Handlers.QuantifiedNode>(local2.A(this.Partial == true), func1);
                        }
                    }
                }
            }
            return num1;
        }
        /// <summary>
        /// Reads the category of the node's entity, cast to uint, and checks it against AllowedIds.
        /// </summary>
        private bool HasAllowedCategory(global::Handlers.QuantifiedNode o) {
            return this.AllowedIds.Contains((uint) ((global::Core.ModelEntity) o.GetNode()).Category);
        }
        private bool IsInGroupAndAllowed(global::Handlers.QuantifiedNode o) {
            return this.IsInGroup(o) && this.HasAllowedCategory(o);
        }
        /// <summary>
        /// Walks every active group in the node's context Ranks. It succeeds only when a group's
        /// ReferenceSet is one of this query's Groups and that group contains the node, so cost
        /// grows with the number of active groups for each node tested.
        /// </summary>
        private bool IsInGroup(global::Handlers.QuantifiedNode o) {
            System.Collections.Generic.ICollection<global::Nodes.NodeGroup2> groupList = ((global::Sessions.MessageBase) o).GetParent().Ranks().GetActiveMembers();
            foreach (global::Nodes.NodeGroup2 group in groupList) {
                if (this.Groups().Contains(group.GetNode()) && group.Contains2(o))
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Requirement node holding a Lower and an Upper bound, links to parent and next ranges by ID,
    /// and a list of linked entries. Each missing bound keeps its extreme default value.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public sealed class ValueRange : global::Sessions.RequirementNode {
        [global::ProtoBuf.ProtoMemberAttribute(188)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P188")]
        [global::System.ComponentModel.DefaultValueAttribute(-9223372036854775808L)]
        internal long Lower {
            get {
                return lower;
            }
            set {
                lower = value;
            }
        }
        [global::ProtoBuf.ProtoMemberAttribute(187)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P187")]
        [global::System.ComponentModel.DefaultValueAttribute(9223372036854775807L)]
        internal long Upper {
            get {
                return upper;
            }
            set {
                upper = value;
            }
        }
        private long upper = 9223372036854775807L;
        [global::ProtoBuf.ProtoMemberAttribute(95)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P95")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal uint ParentId {
            get {
                return parentId;
            }
            set {
                parentId = value;
            }
        }
        [global::ProtoBuf.ProtoMemberAttribute(96)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P96")]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        internal uint NextId {
            get {
                return nextId;
            }
            set {
                nextId = value;
            }
        }
        /// <summary>
        /// Resolves EntryIds through Section5 once under the lock, skipping IDs that are not found;
        /// null EntryIds gives an empty list.
        /// </summary>
        public System.Collections.Generic.ICollection<global::Handlers.LinkedNode> Entries() {
            if ((object) entries == null) {
                lock (syncLock) {
                    if ((object) entries == null) {
                        int num = this.EntryIds != null ? this.EntryIds.Length : 0;
                        global::Algorithms.ItemBuffer<global::Handlers.LinkedNode> instance = new global::Algorithms.ItemBuffer<global::Handlers.LinkedNode>(num);
                        for (int index = 0; index < num; ++index) {
                            global::Handlers.LinkedNode x = ((global::Core.ModelEntity)this).GetOwner().Section5().Find(this.EntryIds[index]);
                            if (x != null)
                                instance.Add(x);
                        }
                        this.entries = new global::Algorithms.ReadOnlyList2<global::Handlers.LinkedNode>(instance);
                    }
                }
            }
            return this.entries;
        }
        private System.Collections.Generic.ICollection<global::Handlers.LinkedNode> entries;
        [global::ProtoBuf.ProtoMemberAttribute(190)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P190")]
        internal uint[] EntryIds {
            private get {
                return entryIds;
            }
            set {
                entryIds = value;
            }
        }
        private uint[] entryIds;
        /// <summary>
        /// True once Lower has been moved off long.MinValue, the value that marks "no lower bound".
        /// </summary>
        public bool HasModelType() {
            return lower != long.MinValue;
        }
        /// <summary>
        /// Returns the lower bound itself.
        /// </summary>
        public long GetOwner() {
            return this.lower;
        }
        /// <summary>
        /// True once Upper has been moved off long.MaxValue, the value that marks "no upper bound".
        /// </summary>
        public bool HasUpper() {
            return upper != long.MaxValue;
        }
        /// <summary>
        /// Returns the upper bound itself.
        /// </summary>
        public long GetLinkedNodes() {
            return this.upper;
        }
        private long lower = -9223372036854775808L;
        private ValueRange parent;
        private ValueRange next;
        private uint nextId = default(uint);
        private uint parentId = default(uint);
        /// <summary>
        /// ParentId 0 means no parent. A nonzero ID that Section2 cannot find leaves the cache
        /// null, so the lookup is repeated on the next call.
        /// </summary>
        public ValueRange Parent() {
            if (0u < this.ParentId && this.parent == null) {
                this.parent = ((global::Core.ModelEntity)this).GetOwner().Section2().Find(this.ParentId);
            }
            return this.parent;
        }
        /// <summary>
        /// Same rule as Parent: NextId 0 means the end of the chain, and an unresolved ID is looked
        /// up again on each call.
        /// </summary>
        public ValueRange Next() {
            if (0u < this.NextId && this.next == null) {
                this.next = ((global::Core.ModelEntity)this).GetOwner().Section2().Find(this.NextId);
            }
            return this.next;
        }
        internal ValueRange() {
        }
        /// <summary>
        /// SetOwner must come first, since GetSchedule reads Section2 through the owner.
        /// Registering in Section2 puts the range in the table that Parent and Next search.
        /// </summary>
        internal override void AttachTo(global::Core.ReportOptions o) {
            if (o != null) {
                ((global::Core.ModelEntity)this).SetOwner(o);
                this.GetSchedule().SetHandle(this);
                o.Section1().SetHandle(this);
            }
        }
        /// <summary>
        /// Unlike Query, which reports no model type, a range always reports StatisticsRecord.
        /// </summary>
        public override global::System.Type GetModelType() {
            return typeof(global::Nodes.StatisticsRecord);
        }
        /// <summary>
        /// Returns the owner's Section2 table, or null before AttachTo has set an owner.
        /// </summary>
        public global::Models.ChannelTable GetSchedule() {
            return ((global::Core.ModelEntity)this).GetOwner()?.Section2();
        }
    }
}
