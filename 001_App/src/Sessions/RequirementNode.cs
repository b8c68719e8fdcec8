/*
 * Defines a tree of serialized requirement nodes that resolve their linked, secondary, aux and
 * child id arrays into read-only lists of entries looked up in the owner's sections, plus
 * value-carrying nodes that bind to one of them at attach time. RequirementNode lazily builds and
 * caches these lists once, and subclasses register themselves with extra owner sections in
 * AttachTo. Requirement checks run each linked Query against an ObjectContext, filtered by
 * category. QuantifiedNode and ProducerEffect attach to an ObjectContext, find their node by
 * Depth, register with the context's indexes and raise change events when Value or Bonus is set.
 * CostedNode groups costs by owning node against a per-node budget, computing each cost from
 * Multiplier or a formula.
 */
namespace Sessions {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using ProtoBuf;

    using Algorithms;
    using App.Threading;
    using Behaviors;
    using Core;
    using Handlers;
    using Models;

    #endregion

    /// <summary>
    /// Each ProtoInclude tag identifies one subclass on the wire, so a tag must stay unique and
    /// unchanged for stored data to deserialize to the same type.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10003, typeof(ValueRange))]
    [ProtoInclude(10006, typeof(ReferenceSet))]
    [ProtoInclude(10007, typeof(LinkedNode))]
    [ProtoInclude(10008, typeof(MappedEntry))]
    [ProtoInclude(10009, typeof(CostedNode))]
    [ProtoInclude(10010, typeof(Query))]
    [ProtoInclude(10013, typeof(Slot))]
    [ProtoInclude(10014, typeof(Component2))]
    [ProtoInclude(10015, typeof(Block))]
    [ProtoInclude(10020, typeof(Anchor))]
    [ProtoInclude(10021, typeof(MapRegion))]
    [ProtoInclude(10023, typeof(Channel))]
    [ProtoInclude(10039, typeof(Structure))]
    [ProtoInclude(10050, typeof(ChunkRef))]
    [ProtoInclude(10051, typeof(LinkBinding))]
    [ProtoInclude(10054, typeof(RestrictedNode))]
    [ProtoInclude(10056, typeof(Limit))]
    [ProtoInclude(10011, typeof(ScaleSetting))]
    public class RequirementNode : ModelEntity {

        #region Properties

        [JsonMember(PropertyName = "P2")]
        [DefaultValue("")]
        [ProtoMember(2)]
        public string DisplayName {
            get {
                return displayName;
            }

            internal set {
                displayName = value;
            }
        }

        /// <summary>
        /// Built once under syncLock on first call. Ids that do not resolve in Section8 are
        /// dropped, so the count can be below the number of ids. Setting LinkedIds later does not
        /// rebuild the list.
        /// </summary>
        public ICollection<Query> GetLinkedNodes() {
#pragma warning disable 0420
            // Double-checked build: the outer test skips the lock once the list exists, and the
            // inner test stops a second thread from rebuilding after it waited on the lock.
            if (null == linkedNodes) {
                lock (syncLock) {
                    if (null == linkedNodes) {
                        // A null id array yields an empty list rather than a null result, so
                        // callers can always take Count.
                        int count = null != LinkedIds ? LinkedIds.Length : 0;

                        var list = new List<Query>(count);
                        for (int index = 0; index < count; index++) {
                            // The lookup goes through the owner, so this must run after AttachTo
                            // has set an owner.
                            Query query = base.GetOwner().Section8().Find(LinkedIds[index]);
                            if (null != query) {
                                list.Add(query);
                            }
                        }

                        // Assigned only after the list is complete, so another thread that sees a
                        // non-null value never sees a partly filled list.
                        linkedNodes = new ReadOnlyList2<Query>(list);
                    }
                }
            }
            return linkedNodes;
#pragma warning restore 0420
        }

        /// <summary>
        /// Only the ids are serialized; the resolved queries come from GetLinkedNodes on demand.
        /// </summary>
        [JsonMember(PropertyName = "P15")]
        [ProtoMember(15)]
        internal uint[] LinkedIds {
            private get {
                return linkedIds;
            }

            set {
                linkedIds = value;
            }
        }

        [JsonMember(PropertyName = "P51")]
        [DefaultValue(0)]
        [ProtoMember(51)]
        public int Limit2 {
            get {
                return limit;
            }

            internal set {
                limit = value;
            }
        }

        /// <summary>
        /// Follows the same build-once rule, using Section6. Unresolved ids are dropped, and later
        /// changes to SecondaryIds are not picked up.
        /// </summary>
        public ICollection<MappedEntry> GetSecondaryNodes() {
#pragma warning disable 0420
            if (null == secondaryNodes) {
                lock (syncLock) {
                    if (null == secondaryNodes) {
                        int count = null != SecondaryIds ? SecondaryIds.Length : 0;

                        var list = new List<MappedEntry>(count);
                        for (int index = 0; index < count; index++) {
                            MappedEntry entry = base.GetOwner().Section6().Find(SecondaryIds[index]);
                            if (null != entry) {
                                list.Add(entry);
                            }
                        }

                        secondaryNodes = new ReadOnlyList2<MappedEntry>(list);
                    }
                }
            }
            return secondaryNodes;
#pragma warning restore 0420
        }

        [JsonMember(PropertyName = "P93")]
        [ProtoMember(93)]
        internal uint[] SecondaryIds {
            private get {
                return secondaryIds;
            }

            set {
                secondaryIds = value;
            }
        }

        [JsonMember(PropertyName = "P148")]
        [DefaultValue("")]
        [ProtoMember(148)]
        public string Description {
            get {
                return description;
            }

            internal set {
                description = value;
            }
        }

        /// <summary>
        /// Same build-once pattern as the other getters, resolving AuxIds through Section4;
        /// unresolved ids are skipped and later changes to AuxIds are ignored once built.
        /// </summary>
        public ICollection<ReferenceSet> GetAuxNodes() {
#pragma warning disable 0420
            if (null == auxNodes) {
                lock (syncLock) {
                    if (null == auxNodes) {
                        int count = null != AuxIds ? AuxIds.Length : 0;

                        var list = new List<ReferenceSet>(count);
                        for (int index = 0; index < count; index++) {
                            ReferenceSet reference = base.GetOwner().Section4().Find(AuxIds[index]);
                            if (null != reference) {
                                list.Add(reference);
                            }
                        }

                        auxNodes = new ReadOnlyList2<ReferenceSet>(list);
                    }
                }
            }
            return auxNodes;
#pragma warning restore 0420
        }

        [JsonMember(PropertyName = "P186")]
        [ProtoMember(186)]
        internal uint[] AuxIds {
            private get {
                return auxIds;
            }

            set {
                auxIds = value;
            }
        }

        /// <summary>
        /// Initialized to an empty buffer, so it is non-null unless deserialization or the setter
        /// assigns null.
        /// </summary>
        [JsonMember(PropertyName = "P204")]
        [ProtoMember(204)]
        internal ItemBuffer<uint> Tags {
            get {
                return tags;
            }

            set {
                tags = value;
            }
        }

        #endregion

        #region Constructors

        internal RequirementNode(){
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Throws for a null context or a count of exactly zero; any other count, including
        /// negative, goes on to the limit check.
        /// </summary>
        public virtual bool HasRoomFor(ObjectContext context,int count){
            if(context==null) {
                throw new ArgumentNullException("");
            }

            if(count == 0) {
                throw new ArgumentException("");
            }

            // A Limit2 of zero or below short-circuits to false before the context's index is
            // consulted.
            if(0>=Limit2) {
                return false;
            }

            // The number already in use is the size of the context's group keyed by this node.
            int used=context.Indexes().GetGroupByKey(this,false).Count;

            return Limit2<used+count;
        }

        /// <summary>
        /// An empty requirementFamilies array means every linked query is checked; otherwise only
        /// queries whose Category is in the array are checked.
        /// </summary>
        public bool MeetsRequirements(ObjectContext context,params ShortcutKey[] requirementFamilies){
            if(context==null) {
                throw new ArgumentNullException("");
            }

            if(0<this.GetLinkedNodes().Count) {
                foreach(Query query in this.GetLinkedNodes()) {
                    // For example, with families {A}, a linked query of category B is skipped even
                    // if it would reject the context.
                    if(requirementFamilies.Length==0||requirementFamilies.Contains(query.Category)) {
                        // Returns at the first checked query that rejects the context; a node with
                        // no linked queries, or none in the requested families, yields true.
                        if(!query.Accepts(context,null)) {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Results are cached per family for the lifetime of the node, so components added later
        /// are not reflected for a family already asked for.
        /// </summary>
        public IList<Component2> GetItemsForFamily(ShortcutKey family){
            IList<Component2> items;

            var key=new CacheKey(family);

            // The cache dictionary itself is the lock object, which serializes both lookup and
            // insertion.
            lock(itemsByFamily) {
                if(!itemsByFamily.TryGetValue(key,out items)) {
                    IList<Component2> all=this.HasModelType();

                    // Filters the full component list from HasModelType and freezes the result as
                    // a read-only list before caching it.
                    items=all.Where(component => component.Category==family).ToList().AsReadOnly();

                    itemsByFamily.Add(key,items);
                }
            }

            return items;
        }

        /// <summary>
        /// Returns the Section12 components that list this node among their Children, computed on
        /// first call and then reused.
        /// </summary>
        public IList<Component2> HasModelType(){
            // Unlike the id-list getters, this check runs without a lock, so two threads racing
            // here may each compute the list and one result wins.
            if(null==components) {
                components=((EntityRegistry<Component2>)base.GetOwner().Section12()).GetItem().Where(IsChildOf).ToList().AsReadOnly();
            }

            return components;
        }

        #endregion

        #region Protected

        public override Type GetModelType(){
            return typeof(QuantifiedNode);
        }

        /// <summary>
        /// A null owner leaves the node unattached and unregistered.
        /// </summary>
        internal override void AttachTo(ReportOptions owner){
            if(null!=owner) {
                // The owner must be set first because GetTable returns null without one, and
                // SetHandle would then be called on null.
                base.SetOwner(owner);

                GetTable().SetHandle(this);
            }
        }

        public ComponentTable GetTable(){
            if(base.GetOwner()==null) {
                return null;
            }

            return base.GetOwner().Section1();
        }

        #endregion

        #region Private

        /// <summary>
        /// Used as the filter for HasModelType: a component counts when its Children collection
        /// contains this node.
        /// </summary>
        bool IsChildOf(Component2 component){
            return component.Children().Contains(this);
        }

        string displayName="";

        string description="";

        int limit;

        /// <summary>
        /// Cache fields like this one stay null until the matching getter builds them; nothing
        /// resets them afterwards.
        /// </summary>
        ICollection<Query> linkedNodes;

        IList<Component2> components;

        /// <summary>
        /// Keyed by CacheKey built from the family; also serves as the lock object for
        /// GetItemsForFamily.
        /// </summary>
        readonly IDictionary<CacheKey,IList<Component2>> itemsByFamily=new Dictionary<CacheKey,IList<Component2>>();

        ItemBuffer<uint> tags=new ItemBuffer<uint>();

        uint[] secondaryIds;

        ICollection<MappedEntry> secondaryNodes;

        ICollection<ReferenceSet> auxNodes;

        uint[] linkedIds;

        uint[] auxIds;

        #endregion
    }
}
namespace Handlers {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using ProtoBuf;

    using Core;
    using Models;
    using Nodes;
    using Sessions;

    #endregion

    /// <summary>
    /// NodeBinding is the only subclass included on the wire for this type, under tag 10055.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10055, typeof(NodeBinding))]
    public class RestrictedNode:RequirementNode {
        #region Public Methods

        public bool IsSatisfiedBy(ObjectContext context){
            return !this.MeetsRequirements(context);
        }

        /// <summary>
        /// Returns false whenever no frame in the context has this node as its parent, without
        /// evaluating any requirement.
        /// </summary>
        public bool IsBlockedBy(ObjectContext context){
            if(!context.Frames().Any(IsOwnedBy)) {
                return false;
            }

            // Negating IsSatisfiedBy, which negates MeetsRequirements, makes the result equal to
            // MeetsRequirements(context) with no family filter.
            return !this.IsSatisfiedBy(context);
        }

        #endregion

        #region Protected

        public override Type GetModelType(){
            return typeof(EntityBase);
        }

        /// <summary>
        /// Registers with Section23, through HasModelType, and with Section1, after the owner is
        /// set so both lookups succeed.
        /// </summary>
        internal override void AttachTo(ReportOptions owner){
            if(null!=owner) {
                base.SetOwner(owner);

                this.HasModelType().SetHandle(this);
                owner.Section1().SetHandle(this);
            }
        }

        /// <summary>
        /// Hides the base HasModelType within this class, so calls through a RestrictedNode
        /// reference get the Section23 table, not the component list.
        /// </summary>
        public StyleTable HasModelType(){
            if(((ModelEntity)this).GetOwner()==null) {
                return null;
            }

            return ((ModelEntity)this).GetOwner().Section23();
        }

        #endregion

        #region Constructors

        internal RestrictedNode(){
        }

        #endregion

        #region Private

        /// <summary>
        /// A frame counts as owned when its GetParent result equals this node.
        /// </summary>
        bool IsOwnedBy(EntityBase entity){
            return Equals(entity.GetParent());
        }

        #endregion
    }
}
namespace Handlers {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using ProtoBuf;

    using Algorithms;
    using Behaviors;
    using Core;
    using Models;
    using Sessions;

    #endregion

    /// <summary>
    /// Links nodes into a one-level hierarchy through ChildIds resolved in Section5, and maps each
    /// node in that level to the components tagged with it.
    /// </summary>
    [ProtoContract]
    public sealed class LinkedNode : RequirementNode {
        #region Properties

        /// <summary>
        /// Child ids are resolved lazily by GetChildren and only once; changing them afterwards has
        /// no effect on a built list.
        /// </summary>
        [JsonMember(PropertyName = "P144")]
        [ProtoMember(144)]
        internal uint[] ChildIds {
            private get {
                return childIds;
            }

            set {
                childIds = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True when any node in Section5 lists this node among its children, which needs an owner
        /// to be set.
        /// </summary>
        public bool HasModelType(){
            return ((ModelEntity)this).GetOwner().Section5().GetItem().Any(IsChildOf);
        }

        /// <summary>
        /// Returns true when at least one child id resolved in Section5.
        /// </summary>
        public bool GetOwner(){
            return 0<this.GetChildren().Count;
        }

        /// <summary>
        /// Yields the Section5 nodes that list this node among their children; the query is lazy
        /// and runs each time it is enumerated.
        /// </summary>
        public IEnumerable<LinkedNode> GetMatchingChildren(){
            return ((ModelEntity)this).GetOwner().Section5().GetItem().Where(IsLinkedTo);
        }

        /// <summary>
        /// True when any component in any map entry, this node's or a direct child's, meets its
        /// requirements in the context.
        /// </summary>
        public bool IsReachableFrom(RequirementNode node,ObjectContext context){
            return this.GetReachabilityMap(node).Any(pair => pair.Value.Any(component => component.MeetsRequirements(context)));
        }

        /// <summary>
        /// Covers this node and its direct children only; grandchildren are not visited.
        /// </summary>
        public IDictionary<LinkedNode,IEnumerable<Component2>> GetReachabilityMap(RequirementNode node){
            // Dictionary.Add throws if a key repeats, so a child list containing this node itself,
            // or the same child twice, makes this call throw ArgumentException.
            var map=new Dictionary<LinkedNode,IEnumerable<Component2>>{{this,this.GetComponentsFor(node)}};

            foreach(LinkedNode child in this.GetChildren()) {
                map.Add(child,child.GetComponentsFor(node));
            }

            return map;
        }

        /// <summary>
        /// The returned sequence is a lazy Where, so the Section12 scan runs again each time a
        /// caller enumerates it.
        /// </summary>
        IEnumerable<Component2> GetComponentsFor(RequirementNode node){
            ReportOptions owner=((ModelEntity)this).GetOwner();

            // A component qualifies only when it has the given node among its Children and this
            // linked node among its Tags2.
            IEnumerable<Component2> components=((EntityRegistry<Component2>)owner.Section12()).GetItem().Where(component => component.Children().Contains(node)&&component.Tags2().Contains(this));

            return components;
        }

        #endregion

        #region Protected

        /// <summary>
        /// Returns null rather than a type, unlike the sibling subclasses.
        /// </summary>
        public override Type GetModelType(){
            return null;
        }

        /// <summary>
        /// Registers with Section5, via the hiding GetLinkedNodes, and with Section1, both after
        /// the owner is set.
        /// </summary>
        internal override void AttachTo(ReportOptions owner){
            if(null!=owner) {
                base.SetOwner(owner);

                this.GetLinkedNodes().SetHandle(this);
                owner.Section1().SetHandle(this);
            }
        }

        /// <summary>
        /// Hides the base GetLinkedNodes within this class: through a LinkedNode reference it
        /// returns the Section5 table, while calls typed as RequirementNode still get the resolved
        /// Query list.
        /// </summary>
        public TextureTable GetLinkedNodes(){
            if(((ModelEntity)this).GetOwner()==null) {
                return null;
            }

            return ((ModelEntity)this).GetOwner().Section5();
        }

        #endregion

        #region Constructors

        internal LinkedNode(){
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Same build-once locking as the base getters, but collects children in an ItemBuffer
        /// before wrapping it read-only.
        /// </summary>
        public ICollection<LinkedNode> GetChildren(){
#pragma warning disable 0420
            if(null==children) {
                lock(syncLock) {
                    if(null==children) {
                        int count=null!=ChildIds?ChildIds.Length:0;

                        var list=new ItemBuffer<LinkedNode>(count);
                        for(int index=0;index<count;index++) {
                            // Ids missing from Section5 are skipped, so the count can be below the
                            // number of ids.
                            LinkedNode child=((ModelEntity)this).GetOwner().Section5().Find(ChildIds[index]);
                            if(null!=child) {
                                list.Add(child);
                            }
                        }

                        children=new ReadOnlyList2<LinkedNode>(list);
                    }
                }
            }
            return children;
#pragma warning restore 0420
        }

        #endregion

        #region Private

        /// <summary>
        /// Same test as IsLinkedTo: the given node counts when its children contain this node.
        /// </summary>
        bool IsChildOf(LinkedNode node){
            return node.GetChildren().Contains(this);
        }

        bool IsLinkedTo(LinkedNode node){
            return node.GetChildren().Contains(this);
        }

        ICollection<LinkedNode> children;

        uint[] childIds;

        #endregion
    }
}
namespace Handlers {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using ProtoBuf;

    using Behaviors;
    using Core;
    using Models;
    using Nodes;
    using Sessions;

    #endregion

    /// <summary>
    /// Tags are per-class namespaces in protobuf-net, so values that also appear on
    /// RequirementNode's includes do not clash.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10003, typeof(StatisticsRecord))]
    [ProtoInclude(10008, typeof(MetricsRecord))]
    [ProtoInclude(10009, typeof(StatsRecord))]
    [ProtoInclude(10011, typeof(Importer))]
    [ProtoInclude(10014, typeof(Unit))]
    [ProtoInclude(10015, typeof(MapItem))]
    [ProtoInclude(10020, typeof(NamedRecord))]
    [ProtoInclude(10021, typeof(Placement))]
    [ProtoInclude(10023, typeof(TaggedEntity))]
    [ProtoInclude(10031, typeof(TimedRecord2))]
    [ProtoInclude(10039, typeof(TimedRecord))]
    [ProtoInclude(10050, typeof(Exporter))]
    [ProtoInclude(10051, typeof(ProducerEffect))]
    [ProtoInclude(10054, typeof(EntityBase))]
    [ProtoInclude(10056, typeof(ReferenceHolder))]
    [ProtoInclude(10006, typeof(NodeGroup2))]
    public class QuantifiedNode:MessageBase {
        #region Properties

        /// <summary>
        /// Value and Bonus are stored as 64-bit counts and serialized under tags 137 and 200.
        /// </summary>
        [JsonMember(PropertyName = "P137")]
        [ProtoMember(137)]
        [DefaultValue(0)]
        internal long Value {
            get {
                return currentValue;
            }

            set {
                currentValue = value;
            }
        }

        [JsonMember(PropertyName = "P200")]
        [ProtoMember(200)]
        [DefaultValue(0)]
        internal long Bonus {
            get {
                return currentBonus;
            }

            set {
                currentBonus = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only linked queries whose category is Required or Blocking are checked; queries of any
        /// other category never affect the result.
        /// </summary>
        public bool MeetsRequirements(ObjectContext context){
            // Throws if GetNode returns null, which happens when no entity is bound, for instance
            // after attaching with Depth zero.
            return !this.GetNode().GetLinkedNodes().Any(query => (query.Category==ShortcutKey.Required||query.Category==ShortcutKey.Blocking)&&!query.Accepts(context,null));
        }

        /// <summary>
        /// Filters the parent's relations to records whose GetValue equals this node's Index, so
        /// several records can match.
        /// </summary>
        public IEnumerable<MetricsRecord> GetParent(){
            return base.GetParent().Relations().Where(MatchesIndex);
        }

        /// <summary>
        /// True only for a strictly positive value; zero and negative values give false.
        /// </summary>
        public bool GetKind(){
            return 0L<this.GetValue();
        }

        public override string ToString(){
            return string.Format("",this.Index,this.Depth);
        }

        #endregion

        #region Protected

        internal override Type[] GetBindingTypes(){
            return bindingTypes;
        }

        /// <summary>
        /// Overridden here to report Failed; ProducerEffect reports Unknown instead.
        /// </summary>
        internal override ObjectContext.LoadState GetBinding(){
            return ObjectContext.LoadState.Failed;
        }

        #endregion

        #region Constructors

        internal QuantifiedNode(){
        }

        #endregion

        #region Protected

        /// <summary>
        /// A null context is ignored with no side effects.
        /// </summary>
        internal override void Attach(ObjectContext context){
            if(null!=context) {
                RequirementNode requirement=null;

                // Depth holds the id of the bound RequirementNode in Section1; zero means no node
                // is bound.
                if(0u<this.Depth) {
                    requirement=context.Store.Section1().Find(this.Depth);
                    // An unresolved id returns before SetParent, leaving the node unattached and
                    // unregistered.
                    if(null==requirement) {
                        return;
                    }
                }

                // The parent must be set before registering, since GetContainer returns null
                // without a parent.
                base.SetParent(context);

                if(0u<this.Depth&&context!=null) {
                    this.SetEntity(requirement);
                }

                // Registers with the context's index container; with Depth zero this still happens
                // but no entity is set.
                this.GetContainer().Register(this);
            }
        }

        #endregion

        #region Public Methods

        public long GetValue(){
            return this.Value;
        }

        /// <summary>
        /// Before attachment this only stores the value; once a parent exists it raises an Attached
        /// change with Keycode.Value and this instance's binding types.
        /// </summary>
        public void SetValue(long value){
            this.Value=value;

            if(base.GetParent()!=null) {
                base.GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached,this.GetBindingTypes(),this,Keycode.Value,value);
            }
        }

        public long GetBonus(){
            return this.Bonus;
        }

        /// <summary>
        /// Follows the same rule as SetValue, using Keycode.Bonus.
        /// </summary>
        public void SetBonus(long bonus){
            this.Bonus=bonus;

            if(base.GetParent()!=null) {
                base.GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached,this.GetBindingTypes(),this,Keycode.Bonus,bonus);
            }
        }

        /// <summary>
        /// Casts the bound entity on first use and caches it; while the entity is null the cache
        /// stays null and the cast is retried on the next call.
        /// </summary>
        public RequirementNode GetNode(){
            if(null==cachedNode) {
                cachedNode=(RequirementNode)(object)this.entity;
            }

            return cachedNode;
        }

        /// <summary>
        /// Returns null before attachment; Attach calls it only after SetParent.
        /// </summary>
        public LtListDescriptor1 GetContainer(){
            if(base.GetParent()==null) {
                return null;
            }

            return base.GetParent().Indexes();
        }

        #endregion

        #region Private

        bool MatchesIndex(MetricsRecord record){
            return this.Index==record.GetValue();
        }

        /// <summary>
        /// Shared by all instances; SetValue and SetBonus pass it through the virtual
        /// GetBindingTypes, so subclasses can widen the set.
        /// </summary>
        static Type[] bindingTypes=new[]{typeof(QuantifiedNode)};

        long currentValue;

        long currentBonus;

        RequirementNode cachedNode;

        #endregion
    }
}
namespace Nodes {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using ProtoBuf;

    using Archive;
    using Core;
    using Handlers;
    using Models;
    using Sessions;

    #endregion

    /// <summary>
    /// Binds to a LinkBinding found in Section21 by Depth and registers with both the context's
    /// group and index containers.
    /// </summary>
    [ProtoContract]
    public sealed class ProducerEffect:QuantifiedNode {
        #region Properties

        public SourceInfo GetParent(){
            return source;
        }

        public void SetSource(SourceInfo value){
            source = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Casts and caches the bound entity as a LinkBinding; the cache stays null while no entity
        /// is bound.
        /// </summary>
        public LinkBinding GetKind(){
            if(null==binding) {
                binding=(LinkBinding)(object)this.entity;
            }

            return binding;
        }

        /// <summary>
        /// Returns null when unattached; otherwise the parent context's group container, used
        /// during Attach.
        /// </summary>
        public NiListDescriptor51 GetNode(){
            if(((MessageBase)this).GetParent()==null) {
                return null;
            }

            return ((MessageBase)this).GetParent().Groups();
        }

        #endregion

        #region Protected

        /// <summary>
        /// Reports both this type and QuantifiedNode, so change events from the inherited setters
        /// carry both types.
        /// </summary>
        internal override Type[] GetBindingTypes(){
            return bindingTypes;
        }

        internal override ObjectContext.LoadState GetBinding(){
            return ObjectContext.LoadState.Unknown;
        }

        #endregion

        #region Constructors

        internal ProducerEffect(){
        }

        #endregion

        #region Protected

        /// <summary>
        /// Replaces the base attach: the binding comes from Section21 instead of Section1, and
        /// base.Attach is not called.
        /// </summary>
        internal override void Attach(ObjectContext context){
            if(null!=context) {
                LinkBinding link=null;

                // As in the base, a non-zero Depth that does not resolve leaves the instance
                // unattached.
                if(0u<this.Depth) {
                    link=context.Store.Section21().Find(this.Depth);
                    if(null==link) {
                        return;
                    }
                }

                // Setting the parent first is required because GetNode returns null until a parent
                // exists.
                base.SetParent(context);

                if(0u<this.Depth&&context!=null) {
                    this.SetEntity(link);
                }

                // Registers with the group container first, then with the same index container the
                // base class uses.
                this.GetNode().Register(this);
                context.Indexes().Register(this);
            }
        }

        #endregion

        #region Private

        static Type[] bindingTypes=new[]{typeof(QuantifiedNode),typeof(ProducerEffect)};

        LinkBinding binding;

        SourceInfo source;

        #endregion
    }
}
namespace Handlers {
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    using ProtoBuf;

    using App.Core;
    using App.Threading;
    using Behaviors;
    using Core;
    using Models;
    using Nodes;
    using Sessions;

    #endregion

    /// <summary>
    /// Describes a cost charged against an owning RequirementNode, identified by NodeId and
    /// computed from Multiplier or Formula.
    /// </summary>
    [ProtoContract]
    public sealed class CostedNode:RequirementNode {
        #region Nested Types

        /// <summary>
        /// Mutable accumulator built by SummarizeCosts: budget is fixed at creation, and spent
        /// grows as costs for the same owner are added.
        /// </summary>
        public class CostSummary {
            public long spent;

            public long budget;

            public CostedNode item;

            public bool IsDisabled(){
                bool? isActive=this.item.IsActive;

                // True when IsActive is null or false; only an explicit true yields false.
                return !isActive.GetValueOrDefault()||!isActive.HasValue;
            }

            public RequirementNode GetNode(){
                return item.GetOwner();
            }

            /// <summary>
            /// Equals spent minus budget: budget 100 and spent 130 gives 30, while spending under
            /// budget gives a negative number.
            /// </summary>
            public long GetDeficit(){
                return (this.budget-this.spent)*-1L;
            }

            /// <summary>
            /// Strictly greater: spending exactly the budget is not overspent.
            /// </summary>
            public bool IsOverspent(){
                return this.budget<this.spent;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Costs come from the unit's secondary nodes, and count and factor are read from the unit
        /// before the context is checked.
        /// </summary>
        public static ICollection<CostedNode.CostSummary> SummarizeCosts(Unit unit,ObjectContext context){
            ICollection<CostedNode> costs=unit.GetBonus().GetSecondaryNodes();

            var count=unit.GetNode();
            var factor=unit.GetContainer();

            if(context==null) {
                throw new ArgumentNullException("");
            }

            // A zero count throws before any cost is computed.
            if(count==0) {
                throw new ArgumentException("");
            }

            var summaries=new Dictionary<uint,CostedNode.CostSummary>(costs.Count);

            foreach(CostedNode cost in costs) {
                RequirementNode node=cost.GetOwner();

                // A cost whose NodeId is zero or does not resolve in Section1 throws, with the
                // cost's Id in the message.
                if(null==cost.GetOwner()) {
                    throw new InvalidOperationException(""+cost.Id+"");
                }

                CostedNode.CostSummary summary;

                // Costs sharing an owner share one summary, whose item is the first cost seen for
                // that owner.
                if(!summaries.TryGetValue(node.Id,out summary)) {
                    // The budget is measured once per distinct owner, not once per cost.
                    long budget=context.MeasureSize(cost.GetOwner(),false,null);

                    summary=new CostedNode.CostSummary{item=cost,budget=budget,spent=0L};

                    summaries.Add(node.Id,summary);
                }

                // For example, two costs of the same owner computing 4 and 6 leave spent at 10
                // against that owner's single budget.
                summary.spent+=cost.ComputeCost(count,factor);
            }

            // One summary per distinct owner id; the order follows the dictionary and is not
            // guaranteed.
            return summaries.Values;
        }

        public long ComputeCost(ushort count,float factor){
            long cost;

            // An empty or null formula uses the Multiplier times count times factor, converted by
            // CeilToLong.
            if(string.IsNullOrEmpty(this.Formula)) {
                cost=Common2.FloatMath.CeilToLong(this.Multiplier*count*factor);
            } else {
                string expression=this.Formula;

                var resolver=new TokenResolver(this,count,factor);

                // The formula result is rounded up with Math.Ceiling: 7.2 becomes 8 and 7.0 stays
                // 7.
                cost=(long)Math.Ceiling(resolver.EvaluateFormula(expression));
            }

            return cost;
        }

        /// <summary>
        /// Removes at most one StatsRecord, the first whose GetBonus equals the id, and reports
        /// whether one was found.
        /// </summary>
        internal static bool TryConsume(ObjectContext context,uint id){
            if(context==null) {
                throw new ArgumentNullException("");
            }

            // The filter object holds the id read by the lambda below.
            var filter=new IdFilter();

            filter.targetId=id;

            StatsRecord record=context.Shelves().FirstOrDefault(candidate => candidate.GetBonus()==filter.targetId);
            // The record is logged before removal, then removed by its Index through the shelf
            // store.
            if(null!=record) {
                Log.Severe("","",filter.targetId,record);

                ((EntityStoreBase<StatsRecord>)context.Shelves()).Remove(record.Index);

                return true;
            }

            return false;
        }

        #endregion

        #region Protected

        public override Type GetModelType(){
            return typeof(StatsRecord);
        }

        /// <summary>
        /// Registers with Section7, via HasModelType, and with Section1, after setting the owner.
        /// </summary>
        internal override void AttachTo(ReportOptions owner){
            if(null!=owner) {
                base.SetOwner(owner);

                this.HasModelType().SetHandle(this);
                owner.Section1().SetHandle(this);
            }
        }

        /// <summary>
        /// Hides the base HasModelType within this class, so through a CostedNode reference it
        /// returns the Section7 table.
        /// </summary>
        public MaterialTable HasModelType(){
            if(((ModelEntity)this).GetOwner()==null) {
                return null;
            }

            return ((ModelEntity)this).GetOwner().Section7();
        }

        #endregion

        #region Constructors

        internal CostedNode(){
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A NodeId of zero always returns null; a found owner is cached, while a failed lookup is
        /// repeated on each call.
        /// </summary>
        public RequirementNode GetOwner(){
            if(0u<this.NodeId&&null==cachedOwner) {
                cachedOwner=((ModelEntity)this).GetOwner().Section1().Find(this.NodeId);
            }

            return cachedOwner;
        }

        #endregion

        #region Public Properties

        [JsonMember(PropertyName = "P30")]
        [ProtoMember(30)]
        [DefaultValue(0)]
        internal uint NodeId {
            get {
                return nodeId;
            }

            set {
                nodeId=value;
            }
        }

        /// <summary>
        /// Initialized to 1 to match the serialized default, so a cost without an explicit
        /// multiplier scales by count and factor alone.
        /// </summary>
        [JsonMember(PropertyName = "P31")]
        [ProtoMember(31)]
        [DefaultValue(1)]
        public long Multiplier {
            get {
                return multiplier;
            }

            internal set {
                multiplier=value;
            }
        }

        [JsonMember(PropertyName = "P180")]
        [ProtoMember(180)]
        [DefaultValue(false)]
        internal bool? IsActive {
            get {
                return isActive;
            }

            set {
                isActive=value;
            }
        }

        /// <summary>
        /// When non-empty, this expression replaces the Multiplier product in ComputeCost.
        /// </summary>
        [JsonMember(PropertyName = "P196")]
        [ProtoMember(196)]
        [DefaultValue("")]
        internal string Formula {
            get {
                return formula;
            }

            set {
                formula=value;
            }
        }

        #endregion

        #region Private

        RequirementNode cachedOwner;

        long multiplier=1;

        string formula="";

        uint nodeId;

        /// <summary>
        /// Starts as false, which CostSummary.IsDisabled treats the same as null.
        /// </summary>
        bool? isActive=false;

        #endregion

        #region Nested Types

        /// <summary>
        /// Supplies count, factor and Multiplier values to the formula evaluator for one
        /// ComputeCost call.
        /// </summary>
        class TokenResolver:FormulaEvaluatorBase {
            public TokenResolver(CostedNode owner,ushort count,float factor){
                this.owner=owner;

                this.count=count;
                this.factor=factor;
            }

            /// <summary>
            /// Values are written with the invariant culture, so a factor like 1.5 keeps a period
            /// as its decimal separator under any current culture.
            /// </summary>
            protected override string TranslateValue(string token){
                if(token=="") {
                    return count.ToString(CultureInfo.InvariantCulture);
                }
                if(token=="") {
                    return factor.ToString(CultureInfo.InvariantCulture);
                }
                if(token=="") {
                    return owner.Multiplier.ToString(CultureInfo.InvariantCulture);
                }
                return "";
            }

            /// <summary>
            /// Any exception during parsing, evaluation or conversion is swallowed and yields 0, so
            /// a formula that fails costs 0.
            /// </summary>
            public double EvaluateFormula(string expression){
                try {
                    // Uses the shared FormulaCompiler instance as the parser and converts the
                    // evaluator's result to a double.
                    return Convert.ToDouble(base.Evaluate((FormulaParserBase)FormulaCompiler.Instance(),expression));
                } catch(Exception) {
                }
                return 0;
            }

            readonly CostedNode owner;

            readonly ushort count;

            readonly float factor;
        }

        /// <summary>
        /// Holds the target id captured by the lambda in TryConsume.
        /// </summary>
        class IdFilter {
            public uint targetId;
        }

        #endregion
    }
}
