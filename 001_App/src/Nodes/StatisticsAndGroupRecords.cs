/*
 * Defines three model nodes whose fields are stored as protobuf and JSON members, with stored
 * numeric ids turned into live objects on demand. StatisticsRecord holds four long values. Each of
 * its setters writes the property and raises a change notification, but only when the record has a
 * parent context; Attach wires the record into a context's stores. MappedEntry and GroupRecord
 * keep uint ids or id arrays and resolve them lazily through sections of their owner, caching the
 * result, so AttachTo must run first to set that owner. Collection lookups are built once under
 * syncLock with a second null check inside the lock, while single-object lookups are cached
 * without locking.
 */
namespace Nodes {
  /// <summary>
  /// Unlike the two classes below, this record hangs off an ObjectContext parent set in Attach, and
  /// its store lookups go through that parent.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute()]
  public sealed class StatisticsRecord : Handlers.QuantifiedNode {
    private Handlers.ValueRange valueRange = null;
    private long startOffset = default(long);
    private long duration = default(long);
    private long priority = default(long);
    private long weight = default(long);
    /// <summary>
    /// GetBindingTypes returns this array itself, so every caller and every change notification
    /// share one instance.
    /// </summary>
    private static global::System.Type[] bindingTypes = new global::System.Type[] { typeof(global::Handlers.QuantifiedNode), typeof(Nodes.StatisticsRecord) };
    public long GetParent() {
      // Asks the parent context's page cache for a handle to this record's ValueRange and returns
      // that long. It dereferences the parent directly, unlike GetNode, so it expects an attached
      // record.
      return ((Sessions.MessageBase)this).GetParent().Pages().SetHandle(this.GetKind());
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Handlers.ValueRange GetKind() {
      // Casts the base entity to ValueRange on first use and caches it. Later calls return the
      // cached value even if SetEntity runs afterwards, and an entity of another type makes the
      // cast throw InvalidCastException.
      if ((Core.ModelEntity)null == (Core.ModelEntity)this.valueRange) {
        this.valueRange = (Handlers.ValueRange)(object)this.entity;
      }
      return this.valueRange;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Handlers.PageCache GetNode() {
      // Returns null while the record is detached, so callers can test attachment through this
      // method.
      if (((Sessions.MessageBase)this).GetParent() == null) {
        return null;
      }
      return ((Sessions.MessageBase)this).GetParent().Pages();
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    internal override global::System.Type[] GetBindingTypes() {
      return bindingTypes;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    internal override global::Core.ObjectContext.LoadState GetBinding() {
      // This record always reports Loaded, with no deferred-load state.
      return global::Core.ObjectContext.LoadState.Loaded;
    }
    internal StatisticsRecord() {
    }
    /// <summary>
    /// A null context is ignored. Otherwise the record is wired in: an optional entity lookup, then
    /// the parent, then the entity, then the two registrations.
    /// </summary>
    internal override void Attach(Core.ObjectContext o) {
      if (o != null) {
        Handlers.ValueRange p = null;
        // A positive Depth is used as the key into the store's Section2. If nothing is found, the
        // method returns before SetParent, so the record stays unparented and unregistered. For
        // example, Depth 7 with no match leaves the record untouched.
        if (((Sessions.MessageBase)this).Depth > (int)(0U)) {
          p = o.Store.Section2().Find(((Sessions.MessageBase)this).Depth);
          if ((Core.ModelEntity)null == (Core.ModelEntity)p) {
            return;
          }
        }
        ((Sessions.MessageBase)this).SetParent(o);
        // The parent must already be set here because GetNode, used for registration, reads it.
        // The entity is replaced only when a Depth lookup was made, so a Depth of 0 keeps the
        // existing entity.
        if (((Sessions.MessageBase)this).Depth > (int)(0U) && null != o) {
          this.SetEntity(p);
        }
        ((Handlers.EntityStoreBase<StatisticsRecord>)this.GetNode()).Register(this);
        // Besides the page-cache store reached through GetNode, the record is also added to the
        // context's indexes as a QuantifiedNode.
        o.Indexes().Register(this as Handlers.QuantifiedNode);
      }
    }
    /// <summary>
    /// Serialized as protobuf member 33 and JSON name P33, with a declared default of 0. Assigning
    /// this property directly skips the notification that SetValue raises.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(33), global::System.ComponentModel.DefaultValueAttribute(default(long)), Behaviors.JsonMemberAttribute(PropertyName="P33")]
    internal long StartOffset {
      get {
        return this.startOffset;
      }
      set {
        this.startOffset = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public long Describe() {
      return this.StartOffset;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    internal void SetValue(long o) {
      // Writes first, then notifies with key Kd and the new value. For example, SetValue(120) on
      // an attached record stores 120 and reports 120, while a detached record changes silently.
      this.StartOffset = o;
      if (null != ((Sessions.MessageBase)this).GetParent()) {
        ((Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this as Handlers.QuantifiedNode, global::Core.Keycode.Kd, o);
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(97), global::System.ComponentModel.DefaultValueAttribute(default(long)), Behaviors.JsonMemberAttribute(PropertyName="P97")]
    internal long Duration {
      get {
        return this.duration;
      }
      set {
        this.duration = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public long ReadDuration() {
      return this.Duration;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    internal void SetBonus(long o) {
      // Same pattern as SetValue, but it writes Duration and reports it under key kA.
      this.Duration = o;
      if (null != ((Sessions.MessageBase)this).GetParent()) {
        ((Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this as Handlers.QuantifiedNode, global::Core.Keycode.kA, o);
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(178), global::System.ComponentModel.DefaultValueAttribute(default(long)), Behaviors.JsonMemberAttribute(PropertyName="P178")]
    internal long Priority {
      get {
        return this.priority;
      }
      set {
        this.priority = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public long ReadPriority() {
      return this.Priority;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    internal void SetPriority(long o) {
      // Writes Priority, then raises the notification under key LF when attached.
      this.Priority = o;
      if (null != ((Sessions.MessageBase)this).GetParent()) {
        ((Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this as Handlers.QuantifiedNode, global::Core.Keycode.LF, o);
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(179), global::System.ComponentModel.DefaultValueAttribute(default(long)), Behaviors.JsonMemberAttribute(PropertyName="P179")]
    internal long Weight {
      get {
        return this.weight;
      }
      set {
        this.weight = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public long ReadWeight() {
      return this.Weight;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    internal void SetWeight(long o) {
      // Writes Weight, then raises the notification under key Lf when attached. This differs from
      // Priority's key only in letter case.
      this.Weight = o;
      if (null != ((Sessions.MessageBase)this).GetParent()) {
        ((Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this as Handlers.QuantifiedNode, global::Core.Keycode.Lf, o);
      }
    }
  }
  
}

namespace Handlers {
  
  /// <summary>
  /// Entry owned through ReportOptions. It keeps a multiplier, flags and stored ids that resolve
  /// lazily to a parent RequirementNode, a Limit and weighted peer entries.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute()]
  public sealed class MappedEntry : Sessions.RequirementNode {
    private Sessions.RequirementNode parent = null;
    private global::System.Collections.Generic.Dictionary<Handlers.MappedEntry, double> secondaryNodes = null;
    private Models.Limit extra = null;
    private uint parentIndex = default(uint);
    private global::System.Collections.Generic.Dictionary<uint, double> rawCounts = null;
    private uint extraIndex = default(uint);
    /// <summary>
    /// Throws ArgumentNullException for a null context. Otherwise it searches the context's
    /// relations with a TargetMatcher holding p, and only a non-null result is logged and removed,
    /// giving true. In every other case it returns false and changes nothing.
    /// </summary>
    internal static bool TryRemoveMatching(Core.ObjectContext o, uint p) {
      global::Nodes.MetricsRecord q;
      MappedEntry.TargetMatcher matcher = new MappedEntry.TargetMatcher();
      matcher.Target = p;
      if (null == o) {
        throw new global::System.ArgumentNullException(Text2.Messages2.TS());
      }
      q = global::Algorithms.Enumerables.C<global::Nodes.MetricsRecord>(o.Relations(), new global::System.Func<global::Nodes.MetricsRecord,bool>(matcher.
      Matches));
      if ((Sessions.MessageBase)null != (Sessions.MessageBase)q) {
        global::Log.Severe(Text2.Messages2.aaY(), Text2.Messages2.aBZ(), matcher.Target, q);
        // Removal is by the found record's Index, not by the target value p.
        o.Relations().Remove(((Sessions.MessageBase)q).Index);
        return true;
      }
      return false;
    }
    /// <summary>
    /// The long multiplier is converted to float before the product is rounded up. For example,
    /// Multiplier 3 with o = 1.5f gives 4.5, which rounds up to 5, and Multiplier 2 with o = 1.5f
    /// gives exactly 3.
    /// </summary>
    public long ScaleCeiling(float o) {
      return (long)( global::System.Math.Ceiling(this.Multiplier * o) );
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::System.Type GetModelType() {
      return typeof(global::Nodes.MetricsRecord);
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Models.ConnectorTable HasModelType() {
      // Returns the owner's Section6 table, or null before AttachTo has set an owner.
      if (((Core.ModelEntity)this).GetOwner() == null) {
        return null;
      }
      return ((Core.ModelEntity)this).GetOwner().Section6();
    }
    /// <summary>
    /// The initializer of 1 matches Multiplier's declared default, so ScaleCeiling starts as a
    /// plain ceiling of its argument.
    /// </summary>
    private long multiplier = 1L;
    private int revision = 1;
    private bool? isEnabled = false;
    internal MappedEntry() {
    }
    /// <summary>
    /// SetOwner must come first: HasModelType reads the owner, and without it SetHandle would be
    /// called on null. The entry is then registered in Section6 and, as a RequirementNode, in
    /// Section1.
    /// </summary>
    internal override void AttachTo(Core.ReportOptions o) {
      if (o != null) {
        ((Core.ModelEntity)this).SetOwner(o);
        this.HasModelType().SetHandle(this);
        o.Section1().SetHandle(this as Sessions.RequirementNode);
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(1), global::System.ComponentModel.DefaultValueAttribute(1L), Behaviors.JsonMemberAttribute(PropertyName="P1")]
    public long Multiplier {
      get {
        return this.multiplier;
      }
      internal set {
        this.multiplier = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Sessions.RequirementNode GetParent() {
      // A ParentIndex of 0 means no parent. Once a parent is found it is cached, so changing
      // ParentIndex later does not refresh it.
      if ((uint)0 < this.ParentIndex && (Core.ModelEntity)null == (Core.ModelEntity)this.parent) {
        this.parent = ((Core.ModelEntity)this).GetOwner().Section1().Find(ParentIndex);
      }
      return this.parent;
    }
    [global::ProtoBuf.ProtoMemberAttribute(25), global::System.ComponentModel.DefaultValueAttribute(((uint)(0))), Behaviors.JsonMemberAttribute(PropertyName="P25")]
    internal uint ParentIndex {
      get {
        return this.parentIndex;
      }
      set {
        this.parentIndex = value;
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(81), global::System.ComponentModel.DefaultValueAttribute(1), Behaviors.JsonMemberAttribute(PropertyName="P81")]
    public int Revision {
      get {
        return this.revision;
      }
      internal set {
        this.revision = value;
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(168), global::System.ComponentModel.DefaultValueAttribute(false), Behaviors.JsonMemberAttribute(PropertyName="P168")]
    public bool? IsEnabled {
      get {
        return this.isEnabled;
      }
      internal set {
        this.isEnabled = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public global::System.Collections.Generic.Dictionary<Handlers.MappedEntry, System.Double> GetSecondaryNodes() {
      if (null == this.secondaryNodes) {
        int o;
        global::System.Collections.Generic.Dictionary<Handlers.MappedEntry,System.Double> p;
        object r;
        global::System.Threading.Monitor.Enter(r = this.syncLock);
        try {
          if (null == this.secondaryNodes) {
            // A null RawCounts yields an empty map rather than null.
            o = (null != this.RawCounts ? this.RawCounts.Keys.Count : 0);
            p = new global::System.Collections.Generic.Dictionary<Handlers.MappedEntry,System.Double>(o);
            if (0 < o) {
              foreach (global::System.Collections.Generic.KeyValuePair<System.UInt32,System.Double> q in this.RawCounts) {
                // Each uint key is resolved through the owner's Section6 while its double value is
                // kept. Dictionary.Add throws if two ids resolve to the same entry, or if a lookup
                // yields null.
                p.Add((this as Core.ModelEntity).GetOwner().Section6().Find(q.Key), q.Value);
              }
            }
            this.secondaryNodes = p;
          }
        } finally {
          global::System.Threading.Monitor.Exit(r);
        }
      }
      return this.secondaryNodes;
    }
    [global::ProtoBuf.ProtoMemberAttribute(205), Behaviors.JsonMemberAttribute(PropertyName="P205")]
    internal global::System.Collections.Generic.Dictionary<uint, System.Double> RawCounts {
      private get {
        return this.rawCounts;
      }
      set {
        this.rawCounts = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Models.Limit GetExtra() {
      // An ExtraIndex of 0 means no Limit. Otherwise the Limit is looked up in Section25 once and
      // cached.
      if ((uint)0 < this.ExtraIndex && (Core.ModelEntity)null == (Core.ModelEntity)this.extra) {
        this.extra = ((Core.ModelEntity)this).GetOwner().Section25().Find(ExtraIndex);
      }
      return this.extra;
    }
    [global::ProtoBuf.ProtoMemberAttribute(207), global::System.ComponentModel.DefaultValueAttribute(((uint)(0))), Behaviors.JsonMemberAttribute(PropertyName="P207")]
    internal uint ExtraIndex {
      get {
        return this.extraIndex;
      }
      set {
        this.extraIndex = value;
      }
    }
    /// <summary>
    /// Plain holder pairing a RequirementNode with a long offset; it has no behaviour of its own.
    /// </summary>
    public class ParentLink {
      public Sessions.RequirementNode Parent;
      public long Offset;
    }
    /// <summary>
    /// Carries the target id into the predicate used by TryRemoveMatching. A record matches when
    /// its GetValue equals Target.
    /// </summary>
    private sealed class TargetMatcher {
      public uint Target;
      public TargetMatcher() {
      }
      public bool Matches(global::Nodes.MetricsRecord o) {
        return this.Target == o.GetValue();
      }
    }
  }
  
}

namespace Nodes {
  
  /// <summary>
  /// Query node that is also registered as a RequirementNode. It resolves id arrays to read-only
  /// collections and single ids to cached objects.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute()]
  public sealed class GroupRecord : Handlers.Query {
    private global::System.Collections.Generic.ICollection<Models.Component2> components = null;
    private global::System.Collections.Generic.ICollection<Handlers.MappedEntry> linkedEntries = null;
    private Handlers.LinkedNode secondaryNode = null;
    private Models.Slot slot = null;
    private uint[] itemIds = null;
    private uint[] linkIds = null;
    private uint groupId = default(uint);
    private uint parentId = default(uint);
    /// <summary>
    /// Wraps threshold p in a ThresholdFilter and hands its Evaluate to the base Accepts. As a
    /// result, active groups score p and every other query scores long.MinValue.
    /// </summary>
    public bool Evaluate(Core.ObjectContext o, long p) {
      Nodes.GroupRecord.ThresholdFilter filter = new Nodes.GroupRecord.ThresholdFilter();
      filter.Threshold = p;
      return base.Accepts(o, new global::System.Func<Handlers.Query,System.Int64>(filter.Evaluate));
    }
    public long Accepts(Core.ObjectContext o, global::System.Func<Nodes.GroupRecord,System.Int64> p) {
      // Computes the caller's long for this record first, then passes only that number to the base
      // Evaluate.
      return base.Evaluate(o, p.Invoke(this));
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public override global::System.Type GetModelType() {
      // Returns null, unlike MappedEntry, which reports MetricsRecord.
      return null;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Models.SpriteTable HasModelType() {
      if (((Core.ModelEntity)this).GetOwner() == null) {
        return null;
      }
      return ((Core.ModelEntity)this).GetOwner().Section19();
    }
    private bool? isActive = false;
    internal GroupRecord() {
    }
    /// <summary>
    /// Owner first, for the same reason as in MappedEntry. The record is then registered three
    /// times: in Section19, as a Query in Section8 and as a RequirementNode in Section1.
    /// </summary>
    internal override void AttachTo(Core.ReportOptions o) {
      if (o != null) {
        ((Core.ModelEntity)this).SetOwner(o);
        this.HasModelType().SetHandle(this);
        o.Section8().SetHandle(this as Handlers.Query);
        o.Section1().SetHandle(this as Sessions.RequirementNode);
      }
    }
    [global::ProtoBuf.ProtoMemberAttribute(111), Behaviors.JsonMemberAttribute(PropertyName="P111")]
    internal uint[] ItemIds {
      private get {
        return this.itemIds;
      }
      set {
        this.itemIds = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public global::System.Collections.Generic.ICollection<Models.Component2> GetOwner() {
      if (null == this.components) {
        int o;
        global::System.Collections.Generic.List<Models.Component2> p;
        int q;
        Models.Component2 r;
        object s;
        global::System.Threading.Monitor.Enter(s = this.syncLock);
        try {
          if (null == this.components) {
            o = (null != this.ItemIds ? this.ItemIds.Length : 0);
            p = new global::System.Collections.Generic.List<Models.Component2>(o);
            for (q = 0; q < o; q++) {
              // Ids that do not resolve are skipped rather than added as null, so the count can be
              // less than the ItemIds length.
              r = ((Handlers.EntityRegistry<Models.Component2>)(this as Core.ModelEntity).GetOwner().Section12()).Find(this.ItemIds[q]);
              if ((Core.ModelEntity)null != (Core.ModelEntity)r) {
                p.Add(r);
              }
            }
            // The result is wrapped read-only and built only once, so editing ItemIds later has no
            // effect on it.
            this.components = new Algorithms.ReadOnlyList2<Models.Component2>(p);
          }
        } finally {
          global::System.Threading.Monitor.Exit(s);
        }
      }
      return this.components;
    }
    [global::ProtoBuf.ProtoMemberAttribute(116), Behaviors.JsonMemberAttribute(PropertyName="P116")]
    internal uint[] LinkIds {
      private get {
        return this.linkIds;
      }
      set {
        this.linkIds = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public global::System.Collections.Generic.ICollection<Handlers.MappedEntry> GetLinkedNodes() {
      if (null == this.linkedEntries) {
        int o;
        global::System.Collections.Generic.List<Handlers.MappedEntry> p;
        int q;
        Handlers.MappedEntry r;
        object s;
        global::System.Threading.Monitor.Enter(s = this.syncLock);
        try {
          if (null == this.linkedEntries) {
            o = (null != this.LinkIds ? this.LinkIds.Length : 0);
            p = new global::System.Collections.Generic.List<Handlers.MappedEntry>(o);
            for (q = 0; q < o; q++) {
              r = (this as Core.ModelEntity).GetOwner().Section6().Find(this.LinkIds[q]);
              if ((Core.ModelEntity)null != (Core.ModelEntity)r) {
                p.Add(r);
              }
            }
            this.linkedEntries = new Algorithms.ReadOnlyList2<Handlers.MappedEntry>(p);
          }
        } finally {
          global::System.Threading.Monitor.Exit(s);
        }
      }
      return this.linkedEntries;
    }
    [global::ProtoBuf.ProtoMemberAttribute(161), global::System.ComponentModel.DefaultValueAttribute(false), Behaviors.JsonMemberAttribute(PropertyName="P161")]
    public bool? IsActive {
      get {
        return this.isActive;
      }
      internal set {
        this.isActive = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Handlers.LinkedNode GetSecondaryNodes() {
      // A GroupId of 0 means none. Otherwise the LinkedNode is looked up in Section5 and cached.
      if ((uint)0 < this.GroupId && (Core.ModelEntity)null == (Core.ModelEntity)this.secondaryNode) {
        this.secondaryNode = ((Core.ModelEntity)this).GetOwner().Section5().Find(GroupId);
      }
      return this.secondaryNode;
    }
    [global::ProtoBuf.ProtoMemberAttribute(172), global::System.ComponentModel.DefaultValueAttribute(((uint)(0))), Behaviors.JsonMemberAttribute(PropertyName="P172")]
    internal uint GroupId {
      get {
        return this.groupId;
      }
      set {
        this.groupId = value;
      }
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public Models.Slot Children() {
      // A ParentId of 0 means no slot. Otherwise the Slot is looked up in Section11 and cached.
      if ((uint)0 < this.ParentId && (Core.ModelEntity)null == (Core.ModelEntity)this.slot) {
        this.slot = ((Core.ModelEntity)this).GetOwner().Section11().Find(ParentId);
      }
      return this.slot;
    }
    [global::ProtoBuf.ProtoMemberAttribute(173), global::System.ComponentModel.DefaultValueAttribute(((uint)(0))), Behaviors.JsonMemberAttribute(PropertyName="P173")]
    internal uint ParentId {
      get {
        return this.parentId;
      }
      set {
        this.parentId = value;
      }
    }
    private sealed class ThresholdFilter {
      public long Threshold;
      public ThresholdFilter() {
      }
      /// <summary>
      /// Returns Threshold only for a GroupRecord whose IsActive is true. A null or false IsActive,
      /// or a query of another type, gives long.MinValue. For example, a threshold of 5 scores an
      /// active group 5.
      /// </summary>
      public long Evaluate(Handlers.Query o) {
        Nodes.GroupRecord p = o as Nodes.GroupRecord;
        if ((Core.ModelEntity)null != (Core.ModelEntity)p) {
          bool? q = p.IsActive;
          if (q.GetValueOrDefault() && q.HasValue) {
            return this.Threshold;
          }
        }
        return global::System.Int64.MinValue;
      }
    }
  }
  
}
