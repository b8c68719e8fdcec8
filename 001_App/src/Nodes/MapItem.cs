/*
 * A serializable map object that covers a rectangle of grid cells, along with its timing, cost and
 * route data. Its X is the rightmost column and its Y the bottom row; the footprint Block read
 * from the base entity gives the width (LeftExtent) and height (RightExtent). Placement checks
 * build on a single-cell test in FootprintComparer, on MapRegion bounds and on the other items
 * taken from a SecondaryItem. Serialized properties are plain accessors, while each public Set
 * method also raises a change on the attached ObjectContext. Attach must run before GetGrid, the
 * bonus check or change notifications can reach a context.
 */
namespace Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Algorithms;
    using AnimationData;
    using Behaviors;
    using Core;
    using Handlers;
    using Models;
    using Sessions;

    /// <summary>
    /// ProtoInclude tags identify the subtypes in the serialized stream, so they must stay stable
    /// and must not clash with this class's member tags.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(10012, typeof(TertiaryItem))]
    [ProtoBuf.ProtoInclude(10053, typeof(TimedNode))]
    [ProtoBuf.ProtoInclude(10005, typeof(PrimaryItem))]
    public class MapItem : QuantifiedNode {
        /// <summary>
        /// Shared by every instance and passed with each change notification, so listeners bound to
        /// either QuantifiedNode or MapItem receive it.
        /// </summary>
        private static Type[] bindingTypes = new Type[] { typeof(QuantifiedNode), typeof(MapItem) };
        private BoundCollection<MapItem> connections;
        /// <summary>
        /// Caches the base entity cast to Block on first use by GetFootprint.
        /// </summary>
        private Block block;
        private byte level;
        private int posX;
        private int posY;
        /// <summary>
        /// long.MinValue means no time is set; it matches the DefaultValue on BeginTime, and
        /// FractionAt/SetValue then return 1 because no real time is below it.
        /// </summary>
        private long beginTime = -9223372036854775808L;
        private long duration;
        private long delay;
        private long cooldown;
        private long progress;
        private long health;
        private long endTime = -9223372036854775808L;
        private uint rotation;
        private uint tier;
        private long cost;
        private BoundCollection<MapItem> pathNodes;
        /// <summary>
        /// Holds the raw route ids from deserialization until GetPathNodes turns them into a bound
        /// collection.
        /// </summary>
        private uint[] routeIds = new uint[0];
        private uint slot;
        private uint stage;
        private long penalty;
        private long bonus2;
        private IRequestHandler handler;
        private ErrorCode errorCode;
        private Mode mode;

        internal MapItem() {
        }

        /// <summary>
        /// Hides the base GetParent; code here that needs the owning context casts to MessageBase
        /// instead. The collection is created on first call and bound to this item.
        /// </summary>
        public new BoundCollection<MapItem> GetParent() {
            if (connections == null) {
                connections = new BoundCollection<MapItem>(this);
            }
            return connections;
        }

        /// <summary>
        /// Hides the base bool GetKind; HasConnection reaches the base version through a cast or
        /// base.
        /// </summary>
        public new IRequestHandler GetKind() {
            return handler;
        }

        public void SetBody(IRequestHandler value) {
            handler = value;
        }

        public new ErrorCode GetNode() {
            return errorCode;
        }

        internal void SetSensor(ErrorCode value) {
            errorCode = value;
        }

        public new Mode GetContainer() {
            return mode;
        }

        internal void SetHitbox(Mode value) {
            mode = value;
        }

        /// <summary>
        /// Does nothing for a null context. When Depth is positive, the owner Block must be found
        /// in the store first; if it is missing, the item stays unattached and unregistered.
        /// </summary>
        internal override void Attach(ObjectContext context) {
            if (context != null) {
                Block owner = null;
                if (0u < Depth) {
                    owner = context.Store.Section13().Find(Depth);
                    if (owner == null) {
                        return;
                    }
                }
                // SetParent must come before GetGrid, which returns null while no context is set.
                SetParent(context);
                if (0u < Depth && context != null) {
                    base.SetEntity(owner);
                }
                GetGrid().Register(this);
                context.Indexes().Register(this);
            }
        }

        /// <summary>
        /// An empty label is treated like a missing one and gives null.
        /// </summary>
        public new string Describe() {
            if (!string.IsNullOrEmpty(GetFootprint().Label)) {
                return GetFootprint().Label;
            }
            return null;
        }

        /// <summary>
        /// Yields the footprint of the route's node only when the route holds exactly one node; an
        /// empty or longer route gives null.
        /// </summary>
        public new Block GetValue() {
            if (1 == GetPathNodes().Count) {
                MapItem single = GetPathNodes().Primary();
                return single.GetFootprint();
            }
            return null;
        }

        /// <summary>
        /// The cast happens only once, so later calls keep returning the first Block even if the
        /// base entity changes.
        /// </summary>
        public Block GetFootprint() {
            if (block == null) {
                block = (Block)entity;
            }
            return block;
        }

        /// <summary>
        /// A Standalone footprint answers from the base flag alone. In any other case the item
        /// counts as connected unless the base flag is set; then it needs at least one item in its
        /// connections collection that is itself connected, tested recursively.
        /// </summary>
        internal bool HasConnection() {
            if (ShortcutKey.Standalone == GetFootprint().Category) {
                return !base.GetKind();
            }
            bool connected = true;
            if (((QuantifiedNode)this).GetKind()) {
                connected = false;
                foreach (MapItem other in GetParent()) {
                    if (other.HasConnection()) {
                        connected = true;
                        break;
                    }
                }
            }
            return connected;
        }

        /// <summary>
        /// The progress terms cancel, so the result is 1 - (EndTime - time) / span, with span =
        /// Scale × 10,000,000. Example: Scale 2 gives span 20,000,000; EndTime 5,000,000 after time
        /// gives 15,000,000 / 20,000,000 = 0.75. A time further back than one span gives a negative
        /// value.
        /// </summary>
        public float FractionAt(long time) {
            if (0f < GetFootprint().Scale && GetEndTime() > time) {
                long span = (long)(GetFootprint().Scale * 1e+07f);
                long elapsed = time - GetProgress() + (GetProgress() + span - GetEndTime());
                return (float)elapsed / (float)span;
            }
            return 1f;
        }

        /// <summary>
        /// Same calculation as FractionAt, using Opacity, BeginTime and Delay; Delay cancels out in
        /// the same way.
        /// </summary>
        public new float SetValue(long time) {
            if (0f < GetFootprint().Opacity && GetBeginTime() > time) {
                long span = (long)(GetFootprint().Opacity * 1e+07f);
                long elapsed = time - GetDelay() + (GetDelay() + span - GetBeginTime());
                return (float)elapsed / (float)span;
            }
            return 1f;
        }

        /// <summary>
        /// Any change of level, either coordinate, or membership in the item's collection counts as
        /// a difference.
        /// </summary>
        public bool IsDifferentFrom(int x, int y, byte newLevel, SecondaryItem item) {
            return newLevel != GetLevel() || x != GetX() || y != GetY() || !item.Describe().Contains(this);
        }

        /// <summary>
        /// The item itself is skipped through Equals, so testing its own current spot does not
        /// report a clash with itself.
        /// </summary>
        public bool IsFreeAt(IEnumerable<MapItem> items, int x, int y) {
            FootprintComparer comparer = new FootprintComparer();
            return !Enumerables.Any<MapItem>(items, other => !other.Equals(this) && 0 == comparer.CompareAt(this, other, x, y));
        }

        /// <summary>
        /// Returns a materialized list, so the result does not change when the source sequence is
        /// enumerated again later.
        /// </summary>
        public IEnumerable<MapItem> FindOverlapping(IEnumerable<MapItem> items, int x, int y) {
            FootprintComparer comparer = new FootprintComparer();
            IEnumerable<MapItem> overlapping = Enumerables.Where<MapItem>(items, other => comparer.CompareAt(this, other, x, y) == 0 && !other.Equals(this));
            return Enumerables.ToList<MapItem>(overlapping);
        }

        /// <summary>
        /// Uses inclusive cell bounds: with X = 5 and LeftExtent 3 the columns are 3 to 5. Any item
        /// within one cell, diagonals included, counts; overlapping items count as well.
        /// </summary>
        public IEnumerable<MapItem> GetNeighbors(IEnumerable<MapItem> items) {
            List<MapItem> neighbors = new List<MapItem>();
            long left = GetX() - (GetFootprint().LeftExtent - 1u);
            int right = GetX();
            int bottom = GetY();
            long top = GetY() + (GetFootprint().RightExtent - 1u);
            foreach (MapItem other in items) {
                if (other != this) {
                    long otherLeft = other.GetX() - (other.GetFootprint().LeftExtent - 1u);
                    int otherRight = other.GetX();
                    int otherBottom = other.GetY();
                    long otherTop = other.GetY() + (other.GetFootprint().RightExtent - 1u);
                    // Compares the other rectangle against this one grown by one cell on each
                    // side.
                    if (otherRight >= left - 1L && otherLeft <= right + 1 && otherTop >= bottom - 1 && otherBottom <= top + 1L) {
                        neighbors.Add(other);
                    }
                }
            }
            return neighbors;
        }

        /// <summary>
        /// Needs an attached context; the regions come from the context store, and any overlap with
        /// them at the current position is enough.
        /// </summary>
        public new bool GetBonus() {
            return IsInRegions((IEnumerable<MapRegion>)((MessageBase)this).GetParent().Store.Section16().GetItem());
        }

        /// <summary>
        /// True when the current footprint touches the placement's single region at all.
        /// </summary>
        public bool CanFit(Placement placement) {
            return IntersectsAnyRegion(new MapRegion[] { placement.GetNode() }, GetX(), GetY());
        }

        public bool CanFitShape(SecondaryItem item) {
            return FitsShapeAt(item, GetX(), GetY());
        }

        /// <summary>
        /// Any overlap with any region loaded from the item's context is enough.
        /// </summary>
        public bool FitsShapeAt(SecondaryItem item, int x, int y) {
            return IsInRegionsAt(MapRegion.Load(((MessageBase)item).GetParent()), x, y, true);
        }

        /// <summary>
        /// Stricter than FitsShapeAt: the footprint must lie fully within the combined bounds of
        /// the loaded regions, and it must not touch any region from LoadExcept.
        /// </summary>
        public bool CanPlaceShapeAt(SecondaryItem item, int x, int y) {
            if (IsInRegionsAt(MapRegion.Load(((MessageBase)item).GetParent()), x, y, false)) {
                IEnumerable<MapRegion> excluded = MapRegion.LoadExcept(((MessageBase)item).GetParent());
                return !IntersectsAnyRegion(excluded, x, y);
            }
            return false;
        }

        private bool IsInRegions(IEnumerable<MapRegion> regions) {
            return IsInRegionsAt(regions, GetX(), GetY(), true);
        }

        /// <summary>
        /// With anyOverlap, the method reports whether the footprint shares a cell with any one
        /// region. Without it, the method reports whether the footprint lies inside the bounding
        /// box of all regions together. An empty sequence gives false in both modes.
        /// </summary>
        private bool IsInRegionsAt(IEnumerable<MapRegion> regions, int x, int y, bool anyOverlap) {
            if (anyOverlap) {
                foreach (MapRegion region in regions) {
                    // Inclusive overlap test of footprint columns x-(LeftExtent-1)..x and rows
                    // y..y+(RightExtent-1) against the region's Min/Max bounds.
                    if (x >= (int)region.HasModelType().MinX() && x - (int)(GetFootprint().LeftExtent - 1u) <= (int)region.HasModelType().MaxX() && y <= (int)region.HasModelType().MaxY() && y + (int)(GetFootprint().RightExtent - 1u) >= (int)region.HasModelType().MinY()) {
                        return true;
                    }
                }
                return false;
            }
            // The starting values are reversed extremes, so the first region sets the box. With no
            // regions the box stays inverted and the containment test below fails.
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;
            foreach (MapRegion region in regions) {
                MapRegion.Extent extent = region.HasModelType();
                int regionMinX = (int)extent.MinX();
                int regionMaxX = (int)extent.MaxX();
                int regionMinY = (int)extent.MinY();
                int regionMaxY = (int)extent.MaxY();
                if (regionMinX < minX) {
                    minX = regionMinX;
                }
                if (regionMaxX > maxX) {
                    maxX = regionMaxX;
                }
                if (regionMinY < minY) {
                    minY = regionMinY;
                }
                if (regionMaxY > maxY) {
                    maxY = regionMaxY;
                }
            }
            // Only the outer box is checked, so a footprint lying in a gap between regions still
            // passes.
            if (x <= maxX && x - (int)(GetFootprint().LeftExtent - 1u) >= minX && y >= minY) {
                return y + (int)(GetFootprint().RightExtent - 1u) <= maxY;
            }
            return false;
        }

        /// <summary>
        /// Uses the same inclusive overlap test as the anyOverlap branch of IsInRegionsAt, checked
        /// region by region.
        /// </summary>
        private bool IntersectsAnyRegion(IEnumerable<MapRegion> regions, int x, int y) {
            return Enumerables.Any<MapRegion>(regions, region =>
                (int)region.HasModelType().MaxX() >= x - (int)(GetFootprint().LeftExtent - 1u)
                && (int)region.HasModelType().MinX() <= x
                && (int)region.HasModelType().MinY() <= y + (int)(GetFootprint().RightExtent - 1u)
                && (int)region.HasModelType().MaxY() >= y);
        }

        public bool CanPlaceAt(SecondaryItem item) {
            return FitsAmongNeighbors(item, GetX(), GetY());
        }

        /// <summary>
        /// Checks for clashes with the item's collection first, so the region loading is skipped
        /// when the spot is already taken.
        /// </summary>
        public bool FitsAmongNeighbors(SecondaryItem item, int x, int y) {
            IEnumerable<MapItem> others = Enumerables.Cast<MapItem>((System.Collections.IEnumerable)item.Describe());
            if (!IsFreeAt(others, x, y)) {
                return false;
            }
            return FitsShapeAt(item, x, y);
        }

        /// <summary>
        /// Same as FitsAmongNeighbors, but uses the full containment-and-exclusion check of
        /// CanPlaceShapeAt.
        /// </summary>
        public bool CanPlaceAmongNeighbors(SecondaryItem item, int x, int y) {
            IEnumerable<MapItem> others = Enumerables.Cast<MapItem>((System.Collections.IEnumerable)item.Describe());
            if (!IsFreeAt(others, x, y)) {
                return false;
            }
            return CanPlaceShapeAt(item, x, y);
        }

        /// <summary>
        /// Covers columns in (X - LeftExtent, X] and rows in [Y, Y + RightExtent); for example X =
        /// 5 with LeftExtent 2 covers columns 4 and 5.
        /// </summary>
        public bool ContainsPoint(int x, int y) {
            return GetX() >= x && GetX() - GetFootprint().LeftExtent < x && GetY() <= y && GetY() + GetFootprint().RightExtent > y;
        }

        public override string ToString() {
            return base.ToString() + string.Format(Text2.Messages2.MapItemFormat(), new object[] { GetX(), GetY(), GetEndTime(), GetCost() });
        }

        /// <summary>
        /// Null until Attach has set a context.
        /// </summary>
        public NJListDescriptor15 GetGrid() {
            if (((MessageBase)this).GetParent() == null) {
                return null;
            }
            return ((MessageBase)this).GetParent().Labels();
        }

        internal override Type[] GetBindingTypes() {
            return bindingTypes;
        }

        /// <summary>
        /// Always reports Stale for this type.
        /// </summary>
        internal override ObjectContext.LoadState GetBinding() {
            return ObjectContext.LoadState.Stale;
        }

        /// <summary>
        /// Internal properties carry the serialized value without a notification; only the public
        /// Set methods raise changes.
        /// </summary>
        [ProtoBuf.ProtoMember(0x1a), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P26")]
        internal byte Level {
            get { return level; }
            set { level = value; }
        }

        public byte GetLevel() {
            return Level;
        }

        public void SetLevel(byte value) {
            Level = value;
            // When no context is attached, the value still changes but nothing is notified.
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Level, value);
            }
        }

        [ProtoBuf.ProtoMember(0x1b), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P27")]
        internal int X {
            get { return posX; }
            set { posX = value; }
        }

        public int GetX() {
            return X;
        }

        public void SetX(int value) {
            X = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.X, value);
            }
        }

        [ProtoBuf.ProtoMember(0x1c), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P28")]
        internal int Y {
            get { return posY; }
            set { posY = value; }
        }

        public int GetY() {
            return Y;
        }

        public void SetY(int value) {
            Y = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Y, value);
            }
        }

        /// <summary>
        /// Its default must stay equal to the field initializer so an unset time keeps the same
        /// sentinel after serialization.
        /// </summary>
        [ProtoBuf.ProtoMember(0x34), System.ComponentModel.DefaultValue(-9223372036854775808L), JsonMember(PropertyName="P52")]
        internal long BeginTime {
            get { return beginTime; }
            set { beginTime = value; }
        }

        public long GetBeginTime() {
            return BeginTime;
        }

        public new void SetBonus(long value) {
            BeginTime = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.BeginTime, value);
            }
        }

        [ProtoBuf.ProtoMember(0x36), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P54")]
        internal long Duration {
            get { return duration; }
            set { duration = value; }
        }

        public long GetDuration() {
            return Duration;
        }

        public void SetDuration(long value) {
            Duration = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Duration, value);
            }
        }

        [ProtoBuf.ProtoMember(0x37), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P55")]
        internal long Delay {
            get { return delay; }
            set { delay = value; }
        }

        public long GetDelay() {
            return Delay;
        }

        public void SetDelay(long value) {
            Delay = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Delay, value);
            }
        }

        [ProtoBuf.ProtoMember(0x40), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P64")]
        internal long Cooldown {
            get { return cooldown; }
            set { cooldown = value; }
        }

        public long GetCooldown() {
            return Cooldown;
        }

        public void SetCooldown(long value) {
            Cooldown = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Cooldown, value);
            }
        }

        [ProtoBuf.ProtoMember(0x42), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P66")]
        internal long Progress {
            get { return progress; }
            set { progress = value; }
        }

        public long GetProgress() {
            return Progress;
        }

        public void SetProgress(long value) {
            Progress = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Progress, value);
            }
        }

        [ProtoBuf.ProtoMember(0x4b), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P75")]
        internal long Health {
            get { return health; }
            set { health = value; }
        }

        public long GetHealth() {
            return Health;
        }

        public void SetHealth(long value) {
            Health = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Health, value);
            }
        }

        /// <summary>
        /// An unset EndTime stays at long.MinValue, which makes FractionAt return 1.
        /// </summary>
        [ProtoBuf.ProtoMember(0x54), System.ComponentModel.DefaultValue(-9223372036854775808L), JsonMember(PropertyName="P84")]
        internal long EndTime {
            get { return endTime; }
            set { endTime = value; }
        }

        public long GetEndTime() {
            return EndTime;
        }

        public void SetEndTime(long value) {
            EndTime = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.EndTime, value);
            }
        }

        [ProtoBuf.ProtoMember(0x63), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P99")]
        internal uint Rotation {
            get { return rotation; }
            set { rotation = value; }
        }

        public uint GetRotation() {
            return Rotation;
        }

        public void SetRotation(uint value) {
            Rotation = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Rotation, value);
            }
        }

        [ProtoBuf.ProtoMember(100), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P100")]
        internal uint Tier {
            get { return tier; }
            set { tier = value; }
        }

        public uint GetTier() {
            return Tier;
        }

        public void SetTier(uint value) {
            Tier = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Tier, value);
            }
        }

        [ProtoBuf.ProtoMember(0x84), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P132")]
        internal long Cost {
            get { return cost; }
            set { cost = value; }
        }

        public long GetCost() {
            return Cost;
        }

        public void SetCost(long value) {
            Cost = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Cost, value);
            }
        }

        /// <summary>
        /// The ids in routeIds are loaded only when the collection is first created; after that,
        /// the collection is the source of truth.
        /// </summary>
        public BoundCollection<MapItem> GetPathNodes() {
            if (pathNodes == null) {
                pathNodes = new BoundCollection<MapItem>(this);
                pathNodes.LoadIds(routeIds);
            }
            return pathNodes;
        }

        /// <summary>
        /// Empty routes are written as null, which matches the null default.
        /// </summary>
        [ProtoBuf.ProtoMember(0x88), System.ComponentModel.DefaultValue((string) null), JsonMember(PropertyName="P136")]
        internal uint[] Route {
            get {
                // Reading rebuilds routeIds from the live collection, so edits made through
                // GetPathNodes reach serialization.
                routeIds = GetPathNodes().GetIds();
                if (routeIds.Length == 0) {
                    return null;
                }
                return routeIds;
            }
            // Assigning after the collection exists does not reload it, and the next read replaces
            // routeIds with the collection's ids.
            set {
                routeIds = value;
            }
        }

        [ProtoBuf.ProtoMember(140), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P140")]
        internal uint Slot {
            get { return slot; }
            set { slot = value; }
        }

        public uint GetSlot() {
            return Slot;
        }

        public void SetSlot(uint value) {
            Slot = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Slot, value);
            }
        }

        [ProtoBuf.ProtoMember(0x8d), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P141")]
        internal uint Stage {
            get { return stage; }
            set { stage = value; }
        }

        public uint GetStage() {
            return Stage;
        }

        public void SetStage(uint value) {
            Stage = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Stage, value);
            }
        }

        [ProtoBuf.ProtoMember(0xae), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P174")]
        internal long Penalty {
            get { return penalty; }
            set { penalty = value; }
        }

        public long GetPenalty() {
            return Penalty;
        }

        public void SetPenalty(long value) {
            Penalty = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Penalty, value);
            }
        }

        [ProtoBuf.ProtoMember(0xaf), System.ComponentModel.DefaultValue(0), JsonMember(PropertyName="P175")]
        internal long Bonus2 {
            get { return bonus2; }
            set { bonus2 = value; }
        }

        public long GetBonus2() {
            return Bonus2;
        }

        public void SetBonus2(long value) {
            Bonus2 = value;
            if (((MessageBase)this).GetParent() != null) {
                ((MessageBase)this).GetParent().RaiseChanges(ObjectContext.ChangeKind.Attached, GetBindingTypes(), this, Keycode.Bonus2, value);
            }
        }

        /// <summary>
        /// The result 0 means the two footprints share at least one cell; a nonzero sign only says
        /// which side they are separated on.
        /// </summary>
        private sealed class FootprintComparer : Comparer<MapItem> {
            /// <summary>
            /// Returns 1 when first lies wholly left or wholly above, and -1 when it lies wholly
            /// right or wholly below. Bounds are exclusive on the far side, so rectangles that only
            /// touch edges count as separate.
            /// </summary>
            public override int Compare(MapItem first, MapItem second) {
                if (first.GetX() <= second.GetX() - second.GetFootprint().LeftExtent) {
                    return 1;
                }
                if (first.GetX() - first.GetFootprint().LeftExtent >= second.GetX()) {
                    return -1;
                }
                if (first.GetY() + first.GetFootprint().RightExtent <= second.GetY()) {
                    return -1;
                }
                if (first.GetY() >= second.GetY() + second.GetFootprint().RightExtent) {
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Same as Compare, but item is tested as if its anchor were (x, y). Example: item with
            /// LeftExtent 2 at x = 5 covers columns 4 and 5; other at X = 3 with LeftExtent 2
            /// covers 2 and 3; 5 - 2 &gt;= 3, so -1 and no overlap.
            /// </summary>
            public int CompareAt(MapItem item, MapItem other, int x, int y) {
                if (x <= other.GetX() - other.GetFootprint().LeftExtent) {
                    return 1;
                }
                if (x - item.GetFootprint().LeftExtent >= other.GetX()) {
                    return -1;
                }
                if (y + item.GetFootprint().RightExtent <= other.GetY()) {
                    return -1;
                }
                if (y >= other.GetY() + other.GetFootprint().RightExtent) {
                    return 1;
                }
                return 0;
            }
        }
    }
}
