/*
 * Holds a serialized map block together with the registries and filters it relies on. A Block
 * carries a footprint (LeftExtent along x, RightExtent along y), a Level and several index arrays.
 * Each array is turned on first use into a cached, read-only list of entries taken from its owner.
 * Placement checks test the footprint against other map items with CompareSpan and against region
 * bounds with FitsRegions and OverlapsAnyRegion. Hit lookups match a group's nodes directly,
 * through their path footprints, or in descendant blocks. AttachTo must set the owner before any
 * member that reads GetOwner runs, and the index arrays must be set before the first Resolve call.
 */
namespace Handlers {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Core;
    using Handlers;
    using Models;
    using Nodes;
    using ProtoBuf;
    using Algorithms;
    using AnimationData;
    using Sessions;
    using Behaviors;
    using App.Core;
    
    /// <summary>
    /// protobuf-net serializes NodeGroup, Connector and SceneNode as subtypes under these include
    /// tags, so the tags must stay stable and must not clash with the member numbers used below (3
    /// to 146).
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10005, typeof(Nodes.NodeGroup))]
    [ProtoInclude(10012, typeof(Nodes.Connector))]
    [ProtoInclude(10053, typeof(Nodes.SceneNode))]
    public class Block : RequirementNode {
        /// <summary>
        /// Footprint size: on a map item at (p, q) the block covers x from p-(LeftExtent-1) to p
        /// and y from q to q+(RightExtent-1), both ends inclusive.
        /// </summary>
        private uint leftExtent = 1;
        
        private uint gap = 1;
        
        private uint rightExtent = 1;
        
        private ushort level = 1;
        
        private float opacity = 0f;
        
        /// <summary>
        /// Raw indexes from deserialization; ResolveChildren and its sibling methods turn each
        /// array into entries looked up through the owner's Section6.
        /// </summary>
        private uint[] childIndexes;
        
        private uint[] parentIndexes;
        
        private uint[] targetIndexes;
        
        private uint[] sourceIndexes;
        
        private uint[] groupIndexes;
        
        private uint[] refIndexes;
        
        private float scale = 1f;
        
        private string label = Text2.Messages2.ct();
        
        /// <summary>
        /// Lazy caches, one per index array; each is filled once under syncLock and then returned
        /// as is.
        /// </summary>
        private ICollection<MappedEntry> children;
        
        private ICollection<MappedEntry> parents;
        
        private ICollection<MappedEntry> targets;
        
        private ICollection<MappedEntry> sources;
        
        private ICollection<MappedEntry> groups;
        
        private ICollection<MappedEntry> refs;

        /// <summary>
        /// Static delegate caches, built on first use without a lock; concurrent first calls may
        /// each build one, and both wrap the same static method.
        /// </summary>
        private static Func<MapItem, bool> isConnectedFilter;

        private static Func<RequirementNode, bool> isBlockFilter;

        /// <summary>
        /// Returns true when the connected labels already grouped under this block plus p more
        /// would exceed Limit2. Example: Limit2 = 3, two connected labels, p = 2 gives 3 &lt; 4, so
        /// true. A null context or p of 0 throws.
        /// </summary>
        public override bool HasRoomFor(ObjectContext o, int p) {
            if ((o == null)) {
                throw new ArgumentNullException(Text2.Messages2.TS());
            }
            if ((p == 0)) {
                throw new ArgumentException(Text2.Messages2.Ts());
            }
            // A non-positive Limit2 short-circuits to false before the label group is fetched.
            if ((0 >= base.Limit2)) {
                return false;
            }
            ICollection<MapItem> q = o.Labels().GetGroupByKey(this, true);
            Func<MapItem, bool> r = Block.isConnectedFilter;
            ICollection<MapItem> s = q;
            if ((object)r == null) {
                r = new Func<MapItem, bool>(Block.IsConnected);
                Block.isConnectedFilter = r;
            }
            // t is the value Enumerables.B gives for the group and the IsConnected predicate, and
            // it is compared with Limit2 after adding p.
            int t = Enumerables.B(s, r);
            return (base.Limit2 < (t + p));
        }
        
        /// <summary>
        /// Climbs from this block through ever higher parents and returns the Level of the last
        /// block reached, or this block's own Level if no parent qualifies. Example: levels 1, then
        /// 3, then 5 return 5.
        /// </summary>
        public ushort GetRootLevel(ObjectContext o) {
            Block q;
            ushort p;
            q = this;
            // FindHigherParent only returns a block whose Level is strictly greater, so the levels
            // rise on each pass and the loop ends within the ushort range.
            do {
                p = q.Level;
                q = this.FindHigherParent(q, o);
            } while ((null != q));
            return p;
        }
        
        /// <summary>
        /// Looks at the components of family JN on o. Their owners that are Blocks and meet the
        /// requirements with no shortcut keys are candidates, and the one with the highest Level is
        /// kept; on a tie the first one found stays.
        /// </summary>
        private Block FindHigherParent(Block o, ObjectContext p) {
            IList<Component2> q = o.GetItemsForFamily(ShortcutKey.JN);
            Block r = null;
            foreach (Component2 s in q) {
                if ((null != s.GetOwner())) {
                    var t = (s.GetOwner() as Block);
                    if (((null != t) 
                                && s.MeetsRequirements(p, new ShortcutKey[0]))) {
                        if (((null == r) 
                                    || (r.Level < t.Level))) {
                            r = t;
                        }
                    }
                }
            }
            // A candidate is returned only if it outranks o; an equal or lower level returns null,
            // which ends GetRootLevel's loop.
            if (((null != r) 
                        && (r.Level > o.Level))) {
                return r;
            }
            return null;
        }
        
        /// <summary>
        /// When p is false, only nodes that are this block match. When p is true, MapItems whose
        /// path contains a node with this block as footprint match too. o must be a NodeGroup2, or
        /// the cast throws.
        /// </summary>
        public IEnumerable<MapItem> EnumerateHits(SecondaryItem o, bool p) {
            if ((null == o)) {
                throw new global::System.ArgumentNullException(Text2.Messages2.aBz());
            }
            ICollection<QuantifiedNode> q = ((NodeGroup2)o).GetKind();
            if (!p) {
                Func<QuantifiedNode, bool> r = new Func<QuantifiedNode, bool>(this.MatchesNode);
                return Enumerables.A<MapItem>((System.Collections.IEnumerable)Enumerables.H(q, r));
            }
            Func<QuantifiedNode, bool> s = new Func<QuantifiedNode, bool>(this.MatchesNodeOrPath);
            return Enumerables.A<MapItem>((System.Collections.IEnumerable)Enumerables.H(q, s));
        }
        
        /// <summary>
        /// Search order with p true: a direct or path match in o's nodes first, and only if there
        /// is none, a depth-first search through blocks nested under this one.
        /// </summary>
        public MapItem FindHit(SecondaryItem o, bool p) {
            if ((null == o)) {
                throw new ArgumentNullException(Text2.Messages2.aBz());
            }
            ICollection<QuantifiedNode> q = ((NodeGroup2)o).GetKind();
            if (!p) {
                Func<QuantifiedNode, bool> r = new Func<QuantifiedNode, bool>(this.IsNode);
                return Enumerables.C(q, r) as MapItem;
            }
            MapItem s = Enumerables.C(q, new Func<QuantifiedNode, bool>(this.IsNodeOrPath)) as MapItem;
            if ((null != s)) {
                return s;
            }
            // The descendant search receives the same node collection, so a deeper block can be
            // found through a node that names it or through a path footprint.
            return this.FindInDescendants(this, q);
        }
        
        /// <summary>
        /// Depth-first: for each JN component owned by o, each child Block is tested against the
        /// nodes in p, and its own descendants are searched before its next sibling. The first
        /// match wins; null means none was found anywhere below o.
        /// </summary>
        private MapItem FindInDescendants(Block o, ICollection<QuantifiedNode> p) {
            // Candidates come from the owner's Section12 registry, filtered to components whose
            // owner is o by reference.
            IEnumerable<Component2> q = Enumerables.H(((EntityRegistry<Component2>)this.GetOwner().Section12()).FindByCategory(ShortcutKey.JN), ((Func<Component2, bool>)(delegate (Component2 r) {
                        return (r.GetOwner() == o);
            })));
            foreach (Component2 s in q) {
                ICollection<RequirementNode> t = s.Children();
                // The IsBlock filter keeps only Block children, so the cast in the recursive call
                // below is never null.
                if ((object)Block.isBlockFilter == null) {
                    Block.isBlockFilter = new Func<RequirementNode, bool>(Block.IsBlock);
                }
                foreach (RequirementNode u in Enumerables.H(t, Block.isBlockFilter)) {
                    // The delegate captures v; it runs before the next iteration, so it always
                    // sees the current child.
                    RequirementNode v = u;
                    MapItem w = Enumerables.C(p, ((Func<QuantifiedNode, bool>)(delegate (QuantifiedNode x) {
                                return ((x.GetNode() == v) 
                                            || (TypeUtil.Is<MapItem>(x) 
                                                && Enumerables.a((x as MapItem).GetPathNodes(), ((Func<MapItem, bool>)(delegate (MapItem y) {
                                                    return ((null != y) 
                                                                && (y.GetFootprint() == v));
                                                })))));
                    }))) as MapItem;
                    if ((null != w)) {
                        return w;
                    }
                    w = this.FindInDescendants(v as Block, p);
                    if ((null != w)) {
                        return w;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Compares block o's footprint, placed at (q, r), with item p's position and footprint. It
        /// returns 1 or -1 once one axis separates them, and 0 when none of the four checks does,
        /// meaning they overlap. The extents are widened to long so the sums and differences cannot
        /// overflow int.
        /// </summary>
        private int CompareSpan(Block o, MapItem p, int q, int r) {
            // Checks run in fixed order and the first one that holds decides the sign. Example:
            // item at x=10, y=5 with footprint LeftExtent 3, o's LeftExtent 2, q=8, r=5. Then
            // 8<=7, 6>=10, 7<=5 and 5>=8 all fail, so the result is 0.
            if ((q <= (p.GetX() - ((long)(p.GetFootprint().LeftExtent))))) {
                return 1;
            }
            if (((q - ((long)(o.LeftExtent))) 
                        >= p.GetX())) {
                return -1;
            }
            if (((r + ((long)(o.LeftExtent))) 
                        <= p.GetY())) {
                return -1;
            }
            if ((r >= (p.GetY() + ((long)(p.GetFootprint().LeftExtent))))) {
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// Clear means no other map item from o overlaps at (p, q) and the footprint fits inside a
        /// single region of o's parent.
        /// </summary>
        public bool IsClearAt(SecondaryItem o, int p, int q) {
            IEnumerable<MapItem> r = Enumerables.B<MapItem>((System.Collections.IEnumerable)o.Describe());
            if ((this.IsUnobstructed(r, p, q) == false)) {
                return false;
            }
            return this.IsClearLeft(o, p, q);
        }
        
        /// <summary>
        /// Like IsClearAt, but the footprint must fit inside the bounding box of the parent's
        /// regions and must not overlap any region outside that parent.
        /// </summary>
        public bool IsClearOfNeighbors(SecondaryItem o, int p, int q) {
            IEnumerable<MapItem> r = Enumerables.B<MapItem>((System.Collections.IEnumerable)o.Describe());
            if ((this.IsUnobstructed(r, p, q) == false)) {
                return false;
            }
            return this.IsClearRight(o, p, q);
        }
        
        /// <summary>
        /// Passes a predicate that flags any item other than this block whose span CompareSpan
        /// reports as overlapping, and returns the negation of Enumerables.a over it. Excluding
        /// this block lets a block be tested at its own current position.
        /// </summary>
        public bool IsUnobstructed(IEnumerable<MapItem> o, int p, int q) {
            return !Enumerables.a(o, ((Func<MapItem, bool>)(delegate (MapItem r) {
                        return (!r.Equals(this) 
                                    && (0 == this.CompareSpan(this, r, p, q)));
            })));
        }
        
        /// <summary>
        /// The predicate keeps items that overlap this block at (p, q) and are not this block; the
        /// filtered sequence then passes through Enumerables.I.
        /// </summary>
        public IEnumerable<MapItem> ExcludeHitsAt(IEnumerable<MapItem> o, int p, int q) {
            IEnumerable<MapItem> r = Enumerables.H(o, ((Func<MapItem, bool>)(delegate (MapItem s) {
                        return ((this.CompareSpan(this, s, p, q) == 0) 
                                    && (s.Equals(this) == false));
            })));
            return Enumerables.I(r);
        }
        
        public bool IsClearLeft(SecondaryItem o, int p, int q) {
            return this.FitsRegions(MapRegion.Load(((MessageBase)o).GetParent()), p, q, true);
        }
        
        /// <summary>
        /// A region from LoadExcept can still block the spot after the footprint fits the parent's
        /// bounds, so both tests are needed.
        /// </summary>
        public bool IsClearRight(SecondaryItem o, int p, int q) {
            if (this.FitsRegions(MapRegion.Load(((MessageBase)o).GetParent()), p, q, false)) {
                IEnumerable<MapRegion> r = MapRegion.LoadExcept(((MessageBase)o).GetParent());
                return (this.OverlapsAnyRegion(r, p, q) == false);
            }
            return false;
        }
        
        /// <summary>
        /// When r is true, the footprint must satisfy the bound tests of at least one single
        /// region. When r is false, it must lie inside the bounding box of all regions together.
        /// </summary>
        private bool FitsRegions(IEnumerable<MapRegion> o, int p, int q, bool r) {
            if (r) {
                foreach (MapRegion s in o) {
                    // Per-region test: p within MinX..MaxX from the right edge, the left edge not
                    // past MaxX, q not above MaxY, and the far y edge not below MinY.
                    if (((((p >= ((int)(s.HasModelType().MinX()))) 
                                && ((p - ((int)(LeftExtent - 1))) 
                                    <= ((int)(s.HasModelType().MaxX())))) 
                                && (q <= ((int)(s.HasModelType().MaxY())))) 
                                && ((q + ((int)(RightExtent - 1))) 
                                    >= ((int)(s.HasModelType().MinY()))))) {
                        return true;
                    }
                }
                return false;
            }
            // The box starts inverted (min at int.MaxValue, max at int.MinValue), so with no
            // regions ordinary coordinates fail the test below.
            int t = int.MaxValue;
            int u = int.MinValue;
            int v = int.MaxValue;
            int w = int.MinValue;
            foreach (MapRegion x in o) {
                MapRegion.Extent y = x.HasModelType();
                int z = ((int)(y.MinX()));
                int aa = ((int)(y.MaxX()));
                int ab = ((int)(y.MinY()));
                int ac = ((int)(y.MaxY()));
                if ((z < t)) {
                    t = z;
                }
                if ((aa > u)) {
                    u = aa;
                }
                if ((ab < v)) {
                    v = ab;
                }
                if ((ac > w)) {
                    w = ac;
                }
            }
            // Containment in the union box. Example: regions x 0..4 and 5..9 with y 0..3 give a
            // box of 0..9 by 0..3. At p=6, LeftExtent 3 the x span is 4..6; at q=1, RightExtent 2
            // the y span is 1..2; both fit, so the result is true even though the span crosses
            // from one region into the other.
            if (((((p <= u) 
                        && ((p - ((int)(LeftExtent - 1))) 
                            >= t)) 
                        && (q >= v)) 
                        && ((q + ((int)(RightExtent - 1))) 
                            <= w))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Inclusive interval overlap on both axes between each region and the footprint from
        /// p-(LeftExtent-1)..p by q..q+(RightExtent-1); one overlapping region is enough.
        /// </summary>
        private bool OverlapsAnyRegion(IEnumerable<MapRegion> o, int p, int q) {
            return Enumerables.a(o, ((Func<MapRegion, bool>)(delegate (MapRegion r) {
                        return ((((((int)(r.HasModelType().MaxX())) >= (p - ((int)(this.LeftExtent - 1)))) 
                                    && (((int)(r.HasModelType().MinX())) <= p)) 
                                    && (((int)(r.HasModelType().MinY())) <= (q + ((int)(this.RightExtent - 1))))) 
                                    && ((((int)(r.HasModelType().MaxY())) < q) == false));
            })));
        }
        
        public override System.Type GetModelType() {
            return typeof(MapItem);
        }
        
        /// <summary>
        /// Returns the owner's Section13, or null before AttachTo has set an owner.
        /// </summary>
        public ExporterTable HasModelType() {
            if ((this.GetOwner() == null)) {
                return null;
            }
            return this.GetOwner().Section13();
        }
        
        internal Block() {
        }
        
        /// <summary>
        /// The owner is set first because HasModelType reads it; this block is then registered as
        /// the handle in both Section13 and the owner's Section1. A null owner leaves the block
        /// unattached.
        /// </summary>
        internal override void AttachTo(ReportOptions o) {
            if ((o != null)) {
                this.SetOwner(o);
                this.HasModelType().SetHandle(this);
                o.Section1().SetHandle((RequirementNode)this);
            }
        }
        
        /// <summary>
        /// protobuf-net leaves out a member whose value equals its DefaultValue, so each such
        /// attribute here matches the field initializer, and a round trip keeps the value.
        /// </summary>
        [JsonMember(PropertyName = "P3")]
        [ProtoMember(3)]
        [DefaultValueAttribute(1)]
        public uint LeftExtent {
            get {
                return this.leftExtent;
            } internal set {
                this.leftExtent = value;
            }
        }
        
        [DefaultValueAttribute(1)]
        [JsonMember(PropertyName = "P4")]
        [ProtoMember(4)]
        public uint Gap {
            get {
                return this.gap;
            } internal set {
                this.gap = value;
            }
        }
        
        [ProtoMember(5)]
        [JsonMember(PropertyName = "P5")]
        [DefaultValueAttribute(1)]
        public uint RightExtent {
            get {
                return this.rightExtent;
            } internal set {
                this.rightExtent = value;
            }
        }
        
        [DefaultValueAttribute(0f)]
        [ProtoMember(6)]
        [JsonMember(PropertyName = "P6")]
        public float Opacity {
            get {
                return this.opacity;
            } internal set {
                this.opacity = value;
            }
        }
        
        /// <summary>
        /// The getter is private, so code outside the class can only set it; reading goes through
        /// ResolveChildren.
        /// </summary>
        [ProtoMember(7)]
        [JsonMember(PropertyName = "P7")]
        internal uint[] ChildIndexes {
            private get {
                return this.childIndexes;
            } set {
                this.childIndexes = value;
            }
        }
        
        [ProtoMember(8)]
        [JsonMember(PropertyName = "P8")]
        internal uint[] ParentIndexes {
            private get {
                return this.parentIndexes;
            } set {
                this.parentIndexes = value;
            }
        }
        
        /// <summary>
        /// Level orders blocks for FindHigherParent and GetRootLevel; only a strictly higher Level
        /// counts as a parent.
        /// </summary>
        [ProtoMember(9)]
        [DefaultValueAttribute(1)]
        [JsonMember(PropertyName = "P9")]
        public ushort Level {
            get {
                return this.level;
            } internal set {
                this.level = value;
            }
        }
        
        [ProtoMember(53)]
        [JsonMember(PropertyName = "P53")]
        internal uint[] TargetIndexes {
            private get {
                return this.targetIndexes;
            } set {
                this.targetIndexes = value;
            }
        }
        
        [ProtoMember(62)]
        [JsonMember(PropertyName = "P62")]
        internal uint[] SourceIndexes {
            private get {
                return this.sourceIndexes;
            } set {
                this.sourceIndexes = value;
            }
        }
        
        [ProtoMember(63)]
        [JsonMember(PropertyName = "P63")]
        internal uint[] GroupIndexes {
            private get {
                return this.groupIndexes;
            } set {
                this.groupIndexes = value;
            }
        }
        
        [ProtoMember(146)]
        [JsonMember(PropertyName = "P146")]
        internal uint[] RefIndexes {
            private get {
                return this.refIndexes;
            } set {
                this.refIndexes = value;
            }
        }
        
        [DefaultValueAttribute(1f)]
        [JsonMember(PropertyName = "P74")]
        [ProtoMember(74)]
        public float Scale {
            get {
                return this.scale;
            } internal set {
                this.scale = value;
            }
        }
        
        [DefaultValueAttribute("")]
        [ProtoMember(83)]
        [JsonMember(PropertyName = "P83")]
        public string Label {
            get {
                return this.label;
            } internal set {
                this.label = value;
            }
        }
        
        /// <summary>
        /// Double-checked lazy build. The list is made once under syncLock and wrapped in
        /// ReadOnlyList2. Setting ChildIndexes afterwards does not rebuild it, because the setter
        /// leaves the cache alone.
        /// </summary>
        public ICollection<MappedEntry> ResolveChildren() {
            if ((null == this.children)) {
                lock (this.syncLock) {
                    if ((null == this.children)) {
                        // A null array gives an empty list rather than an exception.
                        int o = ((null != this.ChildIndexes) 
                                    ? this.ChildIndexes.Length
                                    : 0);
                        List<MappedEntry> p = new List<MappedEntry>(o);
                        for (int q = 0; (q < o); q = checked((q + 1))) {
                            // Indexes that Find does not resolve are dropped, so the list can be
                            // shorter than the array. Example: indexes {4, 7, 9} with 7 missing
                            // give two entries.
                            MappedEntry r = this.GetOwner().Section6().Find(this.ChildIndexes[q]);
                            if ((null != r)) {
                                p.Add(r);
                            }
                        }
                        // The field is assigned only after the list is complete, so a reader that
                        // passes the outer null check never sees a partial list.
                        this.children = new ReadOnlyList2<MappedEntry>(p);
                    }
                }
            }
            return this.children;
        }
        
        /// <summary>
        /// Same lazy scheme as ResolveChildren, applied to ParentIndexes.
        /// </summary>
        public ICollection<MappedEntry> ResolveParents() {
            if ((null == this.parents)) {
                lock (this.syncLock) {
                    if ((null == this.parents)) {
                        int o = ((null != this.ParentIndexes) 
                                    ? this.ParentIndexes.Length
                                    : 0);
                        List<MappedEntry> p = new List<MappedEntry>(o);
                        for (int q = 0; (q < o); q = checked((q + 1))) {
                            MappedEntry r = this.GetOwner().Section6().Find(this.ParentIndexes[q]);
                            if ((null != r)) {
                                p.Add(r);
                            }
                        }
                        this.parents = new ReadOnlyList2<MappedEntry>(p);
                    }
                }
            }
            return this.parents;
        }
        
        /// <summary>
        /// Same lazy scheme, applied to TargetIndexes.
        /// </summary>
        public ICollection<MappedEntry> ResolveTargets() {
            if ((null == this.targets)) {
                lock (this.syncLock) {
                    if ((null == this.targets)) {
                        int o = ((null != this.TargetIndexes) 
                                    ? this.TargetIndexes.Length
                                    : 0);
                        List<MappedEntry> p = new List<MappedEntry>(o);
                        for (int q = 0; (q < o); q = checked((q + 1))) {
                            MappedEntry r = this.GetOwner().Section6().Find(this.TargetIndexes[q]);
                            if ((null != r)) {
                                p.Add(r);
                            }
                        }
                        this.targets = new ReadOnlyList2<MappedEntry>(p);
                    }
                }
            }
            return this.targets;
        }
        
        /// <summary>
        /// Same lazy scheme, applied to SourceIndexes.
        /// </summary>
        public ICollection<MappedEntry> ResolveSources() {
            if ((null == this.sources)) {
                lock (this.syncLock) {
                    if ((null == this.sources)) {
                        int o = ((null != this.SourceIndexes) 
                                    ? this.SourceIndexes.Length
                                    : 0);
                        List<MappedEntry> p = new List<MappedEntry>(o);
                        for (int q = 0; (q < o); q = checked((q + 1))) {
                            MappedEntry r = this.GetOwner().Section6().Find(this.SourceIndexes[q]);
                            if ((null != r)) {
                                p.Add(r);
                            }
                        }
                        this.sources = new ReadOnlyList2<MappedEntry>(p);
                    }
                }
            }
            return this.sources;
        }
        
        /// <summary>
        /// Same lazy scheme, applied to GroupIndexes.
        /// </summary>
        public ICollection<MappedEntry> ResolveGroups() {
            if ((null == this.groups)) {
                lock (this.syncLock) {
                    if ((null == this.groups)) {
                        int o = ((null != this.GroupIndexes) 
                                    ? this.GroupIndexes.Length
                                    : 0);
                        List<MappedEntry> p = new List<MappedEntry>(o);
                        for (int q = 0; (q < o); q = checked((q + 1))) {
                            MappedEntry r = this.GetOwner().Section6().Find(this.GroupIndexes[q]);
                            if ((null != r)) {
                                p.Add(r);
                            }
                        }
                        this.groups = new ReadOnlyList2<MappedEntry>(p);
                    }
                }
            }
            return this.groups;
        }
        
        /// <summary>
        /// Same lazy scheme, applied to RefIndexes.
        /// </summary>
        public ICollection<MappedEntry> ResolveRefs() {
            if ((null == this.refs)) {
                lock (this.syncLock) {
                    if ((null == this.refs)) {
                        int o = ((null != this.RefIndexes) 
                                    ? this.RefIndexes.Length
                                    : 0);
                        List<MappedEntry> p = new List<MappedEntry>(o);
                        for (int q = 0; (q < o); q = checked((q + 1))) {
                            MappedEntry r = this.GetOwner().Section6().Find(this.RefIndexes[q]);
                            if ((null != r)) {
                                p.Add(r);
                            }
                        }
                        this.refs = new ReadOnlyList2<MappedEntry>(p);
                    }
                }
            }
            return this.refs;
        }
        
        private static bool IsConnected(MapItem o) {
            return o.HasConnection();
        }
        
        private bool MatchesNode(QuantifiedNode o) {
            return (o.GetNode() 
                        == this);
        }
        
        /// <summary>
        /// True when the node is this block, or when it is a MapItem and any node in its path has
        /// this block as footprint; null path entries never match.
        /// </summary>
        private bool MatchesNodeOrPath(QuantifiedNode o) {
            return ((o.GetNode() == this) 
                        || (TypeUtil.Is<MapItem>(o) 
                            && Enumerables.a((o as MapItem).GetPathNodes(), ((Func<MapItem, bool>)(delegate (MapItem p) {
                                return this.MatchesFootprint(p);
                            })))));
        }
        
        private bool MatchesFootprint(MapItem o) {
            return (((null != o) 
                        && (o.GetFootprint() == this)));
        }
        
        /// <summary>
        /// Same test as MatchesNode; FindHit uses this one.
        /// </summary>
        private bool IsNode(QuantifiedNode o) {
            return (o.GetNode() 
                        == this);
        }
        
        private bool IsNodeOrPath(QuantifiedNode o) {
            return ((o.GetNode() == this) 
                        || (TypeUtil.Is<MapItem>(o) 
                            && Enumerables.a((o as MapItem).GetPathNodes(), ((Func<MapItem, bool>)(delegate (MapItem p) {
                                return this.IsFootprint(p);
                            })))));
        }
        
        private bool IsFootprint(MapItem o) {
            return (((null != o) 
                        && (o.GetFootprint() == this)));
        }
        
        private static bool IsBlock(RequirementNode o) {
            return TypeUtil.Is<Block>(o);
        }
    }
}
namespace Core {
    using System;
    using System.Collections.Generic;
    using Algorithms;
    using Handlers;
    using Nodes;
    
    public static class ScopeExtensions {
        /// <summary>
        /// Keeps only entries whose IsEnabled is false and that meet the requirements of p with an
        /// empty shortcut-key set.
        /// </summary>
        public static IEnumerable<MappedEntry> FilterByScope(this IEnumerable<MappedEntry> o, ObjectContext p) {
            return Enumerables.H(o, ((Func<MappedEntry, bool>)(delegate (MappedEntry q) {
                        return ((false 
                                    == q.IsEnabled) 
                                    && q.MeetsRequirements(p, new ShortcutKey[0]));
            })));
        }
    }
}
namespace Handlers {
    using System;
    using System.Collections.Generic;
    using Algorithms;
    using Core;
    using Handlers;
    using Models;
    using Nodes;
    using ProtoBuf;
    using Sessions;
    
    public class NoteCollection : EntityStoreBase<StatsRecord>, IEntityContainer, IResourceInfo {
        /// <summary>
        /// Selects the records from the context's Shelves whose bonus equals the node's Index and
        /// whose enabled flag is true or not set.
        /// </summary>
        public IEnumerable<StatsRecord> SetHandle(QuantifiedNode o) {
            return Enumerables.H(((ItemWrapper<ObjectContext>)this).GetItem().Shelves(), ((Func<StatsRecord, bool>)(delegate (StatsRecord p) {
                        return ((p.GetBonus() == ((MessageBase)(o)).Index) 
                                    && ((true 
                                        == p.GetIsEnabled()) 
                                    || (null == p.GetIsEnabled())));
            })));
        }
        
        /// <summary>
        /// Selects the records whose bonus equals the node's Index and whose enabled flag is
        /// exactly false. Together with SetHandle, this puts each matching record into exactly one
        /// of the two results.
        /// </summary>
        public IEnumerable<StatsRecord> Register(QuantifiedNode o) {
            return Enumerables.H(((ItemWrapper<ObjectContext>)this).GetItem().Shelves(), ((Func<StatsRecord, bool>)(delegate (StatsRecord p) {
                        return ((p.GetBonus() == ((MessageBase)(o)).Index) 
                                    && (false 
                                        == p.GetIsEnabled()));
            })));
        }
        
        public override ObjectContext.LoadState GetLocation() {
            return ObjectContext.LoadState.Stale;
        }
        
        public override System.Type GetType() {
            return typeof(StatsRecord);
        }
        
        public override System.Type GetKind() {
            return typeof(List<StatsRecord>);
        }
        
        internal NoteCollection(ObjectContext o) : base(o, 9u) {
        }
    }
}
namespace Handlers {
    using System;
    using System.Collections.Generic;
    using Algorithms;
    using Core;
    using Handlers;
    using Models;
    using ProtoBuf;
    using Sessions;
    
    /// <summary>
    /// Registry of Component2 items, searched by label or by owner.
    /// </summary>
    public class LabelList : EntityRegistry<Component2>, INamedCollection, IResourceInfo {
        private static Func<Component2, bool> hasLabelFilter;

        /// <summary>
        /// A null or empty label returns null without searching, so components without a label are
        /// never found here. Matching uses string equality, which is ordinal and case-sensitive.
        /// </summary>
        public Component2 SetHandle(string o) {
            if (string.IsNullOrEmpty(o)) {
                return null;
            }
            return Enumerables.C(base.GetItem(), ((Func<Component2, bool>)(delegate (Component2 p) {
                        return ((p.Label) 
                                    == o);
            })));
        }
        
        /// <summary>
        /// Returns only components with a non-empty Label; the other lookups here call base.GetItem
        /// and so see every component.
        /// </summary>
        public IEnumerable<Component2> GetItem() {
            Func<Component2, bool> o = LabelList.hasLabelFilter;
            ICollection<Component2> p = base.GetItem();
            if ((object)o == null) {
                o = new Func<Component2, bool>(LabelList.HasLabel);
                LabelList.hasLabelFilter = o;
            }
            return Enumerables.H(p, o);
        }
        
        /// <summary>
        /// Returns the match Enumerables.C gives for an owner test by reference, with p also
        /// applied when it is given; a null p checks only the owner.
        /// </summary>
        public Component2 FindByOwner(RequirementNode o, Func<Component2, bool> p = null) {
            if ((null == p)) {
                return Enumerables.C(base.GetItem(), ((Func<Component2, bool>)(delegate (Component2 q) {
                            return (q.GetOwner() 
                                        == o);
                })));
            }
            return Enumerables.C(base.GetItem(), ((Func<Component2, bool>)(delegate (Component2 q) {
                        return ((q.GetOwner() 
                                    == o) 
                                    && p(q));
            })));
        }
        
        public override System.Type GetType() {
            return typeof(Component2);
        }
        
        public override System.Type GetKind() {
            return typeof(List<Component2>);
        }
        
        internal LabelList(ReportOptions o) : base(o, 14u) {
        }
        
        private static bool HasLabel(Component2 o) {
            return !string.IsNullOrEmpty(o.Label);
        }
    }
}
