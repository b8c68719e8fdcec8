/*
 * Defines protobuf-serialized node classes that join an ObjectContext, a factory that builds nodes
 * from an exact Type, and two typed entity stores. Most nodes follow one pattern: Attach, given a
 * non-null context, looks up its owning entity by Depth in a store section when Depth is above
 * zero, returns early if that lookup fails, then calls SetParent and SetEntity and registers the
 * node in the per-type collection from GetKind and in context.Indexes(). GetParent lazily casts
 * and caches the inherited entity, while GetKind reads the context through MessageBase.GetParent()
 * and yields null before attachment. Setters store the value first and then, only when attached,
 * call RaiseChanges with the class's static binding-type array, the node, a Keycode and the new
 * value.
 */
namespace Nodes
{
    /// <summary>
    /// protobuf-net writes an ExtendedEntity's own data under tag 10055 when it is serialized as an
    /// EntityBase, so that number must stay fixed and must not collide with EntityBase's own member
    /// tags, or stored data will not come back as the right subtype.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    [global::ProtoBuf.ProtoInclude(10055, typeof(global::AnimationData.ExtendedEntity))]
    public class EntityBase : global::Handlers.QuantifiedNode
    {
        /// <summary>
        /// Cache filled by GetParent from the inherited entity field; nothing in this class resets
        /// it, so once it holds a value, a later SetEntity is not reflected here.
        /// </summary>
        private global::Handlers.RestrictedNode parent;
        
        /// <summary>
        /// Returns the owner typed as RestrictedNode: with an empty cache it casts entity through
        /// object, which throws InvalidCastException if entity holds some other type; a null entity
        /// leaves the cache empty, so the next call tries again.
        /// </summary>
        public global::Handlers.RestrictedNode GetParent()
        {
            // Both sides are typed as ModelEntity, so ModelEntity's equality operator, if it
            // declares one, decides whether the cache counts as empty.
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Handlers.RestrictedNode)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// The cast to MessageBase reaches the base GetParent, which yields the context, not the
        /// typed owner above; null is returned while that is null, so GetKind cannot be used before
        /// Attach has set the context.
        /// </summary>
        public global::Models.NqListDescriptor54 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Frames();
        }
        
        /// <summary>
        /// Returns the one static array every time, not a copy, so any change to its elements would
        /// be seen by every EntityBase.
        /// </summary>
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.EntityBase.bindingTypes;
        }
        
        /// <summary>
        /// Fixed LoadState for this type; each derived class below overrides it with its own
        /// constant.
        /// </summary>
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Pending;
        }
        
        /// <summary>
        /// Internal, so code outside this assembly cannot call new on it;
        /// TypeFactory.CreateInstance builds it here.
        /// </summary>
        internal EntityBase() { }
        
        /// <summary>
        /// A null context does nothing. With Depth 0 no owner is looked up and the entity is left
        /// as it is. With Depth 5, Section23().Find(5) must return a node; if it returns null the
        /// method returns before SetParent, so the node is neither attached nor registered
        /// anywhere.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Handlers.RestrictedNode node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section23().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                // GetKind reads the context through MessageBase.GetParent(), so SetParent must run
                // before the Register call below; otherwise Register would be called on the null
                // GetKind returns.
                base.SetParent(context);
                // Depth is tested again so that SetEntity runs only when a lookup happened; node
                // cannot be null here, because a failed lookup has already returned.
                if(0u < this.Depth && context != null)
                    this.SetEntity(node);
                // Registers in this type's own collection first and then in the context-wide
                // Indexes collection.
                this.GetKind().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Holds the type chain from QuantifiedNode down to EntityBase; it is static, so all
        /// EntityBase instances share it.
        /// </summary>
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.EntityBase)
        };
    }
}
namespace AnimationData
{
    /// <summary>
    /// Reached from EntityBase through the ProtoInclude tag 10055; being sealed, it declares no
    /// further includes.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class ExtendedEntity : global::Nodes.EntityBase
    {
        /// <summary>
        /// Separate from EntityBase's private cache. The GetParent below hides the base method
        /// rather than overriding it, so a caller whose reference is typed EntityBase gets the
        /// RestrictedNode version instead.
        /// </summary>
        private global::Nodes.NodeBinding parent;
        
        /// <summary>
        /// Same lazy cast-and-cache as EntityBase.GetParent, typed as NodeBinding; it throws
        /// InvalidCastException if entity holds any other type.
        /// </summary>
        public global::Nodes.NodeBinding GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Nodes.NodeBinding)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Batches collection, or null while the node has no context.
        /// </summary>
        public global::Models.RecordListDescriptor55 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Batches();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::AnimationData.ExtendedEntity.bindingTypes;
        }
        
        /// <summary>
        /// Reports Unknown, where EntityBase reports Pending.
        /// </summary>
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Unknown;
        }
        
        internal ExtendedEntity() { }
        
        /// <summary>
        /// Follows the EntityBase flow with Section24 as the owner lookup. It does not call
        /// base.Attach, so the node is registered only in Batches, Frames and Indexes, never in
        /// EntityBase's collection.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Nodes.NodeBinding node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section24().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    this.SetEntity(node);
                this.GetKind().Register(this);
                // An extra registration that EntityBase does not make; it sits between the type
                // collection and Indexes.
                context.Frames().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Contains all three types in the chain and lists EntityBase first; anything that reads
        /// the array by position sees that order.
        /// </summary>
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Nodes.EntityBase),
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::AnimationData.ExtendedEntity)
        };
    }
}
namespace Nodes
{
    /// <summary>
    /// Serializable record with four tagged members (155, 156, 157 and 203), each exposed through
    /// an internal property plus public get and set methods.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class StatsRecord : global::Handlers.QuantifiedNode
    {
        /// <summary>
        /// Owner cache filled by GetParent, typed as CostedNode.
        /// </summary>
        private global::Handlers.CostedNode parent;
        private long weight;
        private uint rank;
        private uint level;
        /// <summary>
        /// Starts as true to match DefaultValue(true) on IsEnabled; protobuf-net skips a value
        /// equal to the declared default, so a record read back gets true only through this
        /// initializer.
        /// </summary>
        private bool? isEnabled = true;
        
        public global::Handlers.CostedNode GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Handlers.CostedNode)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Shelves collection, or null while the node has no context.
        /// </summary>
        public global::Handlers.NoteCollection GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Shelves();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.StatsRecord.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            // Stale, the same state PrimaryItem, MetricsRecord and several others report.
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal StatsRecord() { }
        
        /// <summary>
        /// The owner is looked up in Section7; a missing owner for a non-zero Depth leaves the
        /// record detached.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Handlers.CostedNode node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section7().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                // When Depth is above zero the entity becomes the looked-up node. The
                // NoteCollection from GetKind is then explicitly cast to
                // EntityStoreBase<StatsRecord> for Register, which throws InvalidCastException at
                // run time if that collection is some other type.
                if(0u < this.Depth && context != null)
                    this.SetEntity(node);
                ((global::Handlers.EntityStoreBase<global::Nodes.StatsRecord>)this.GetKind()).Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Protobuf tag 155 and JSON key P155; a Weight of 0 equals the declared default and
        /// protobuf-net leaves it out of the output.
        /// </summary>
        [global::ProtoBuf.ProtoMember(155)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P155")]
        internal long Weight
        {
            get
            {
                return this.weight;
            }
            
            set
            {
                this.weight = value;
            }
        }
        
        /// <summary>
        /// Plain read of Weight, with no notification or other side effect.
        /// </summary>
        public long GetContainer()
        {
            return this.Weight;
        }
        
        /// <summary>
        /// Stores Weight and then, if a context is set, raises an Attached change carrying the
        /// binding types, this record, Keycode.kv and the new value. A detached record stores the
        /// value silently, and the change is raised even when the value has not changed.
        /// </summary>
        public void SetValue(long value)
        {
            this.Weight = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kv, value);
        }
        
        [global::ProtoBuf.ProtoMember(156)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P156")]
        internal uint Rank
        {
            get
            {
                return this.rank;
            }
            
            set
            {
                this.rank = value;
            }
        }
        
        /// <summary>
        /// Plain read of Rank.
        /// </summary>
        public uint GetValue()
        {
            return this.Rank;
        }
        
        /// <summary>
        /// Same store-then-notify sequence as SetValue, using Keycode.kW for Rank.
        /// </summary>
        public void SetRank(uint value)
        {
            this.Rank = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kW, value);
        }
        
        [global::ProtoBuf.ProtoMember(157)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P157")]
        internal uint Level
        {
            get
            {
                return this.level;
            }
            
            set
            {
                this.level = value;
            }
        }
        
        /// <summary>
        /// Plain read of Level.
        /// </summary>
        public uint GetBonus()
        {
            return this.Level;
        }
        
        /// <summary>
        /// Store-then-notify for Level with Keycode.kw; note the lowercase w, distinct from
        /// SetRank's kW.
        /// </summary>
        public void SetLevel(uint value)
        {
            this.Level = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kw, value);
        }
        
        /// <summary>
        /// Three-state flag. protobuf-net does not write null, and it skips true as the default, so
        /// after a round trip both null and true come back as true from the field initializer.
        /// </summary>
        [global::ProtoBuf.ProtoMember(203)]
        [global::System.ComponentModel.DefaultValue(true)]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P203")]
        internal bool? IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            
            set
            {
                this.isEnabled = value;
            }
        }
        
        public bool? GetIsEnabled()
        {
            return this.IsEnabled;
        }
        
        /// <summary>
        /// Accepts null as well as true and false, stores it, then notifies with Keycode.Ln and the
        /// nullable value when a context is set.
        /// </summary>
        public void SetIsEnabled(bool? value)
        {
            this.IsEnabled = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Ln, value);
        }
        
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.StatsRecord)
        };
    }
}
namespace AnimationData
{
    /// <summary>
    /// A MapItem subtype that attaches to a NodeGroup owner found in Section3.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class PrimaryItem : global::Nodes.MapItem
    {
        private global::Nodes.NodeGroup parent;
        
        /// <summary>
        /// Lazily casts entity to NodeGroup and caches it; it throws InvalidCastException if entity
        /// holds another type.
        /// </summary>
        public global::Nodes.NodeGroup GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Nodes.NodeGroup)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Tags collection, or null while the node has no context.
        /// </summary>
        public global::Models.NEListDescriptor5 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Tags();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::AnimationData.PrimaryItem.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal PrimaryItem() { }
        
        /// <summary>
        /// If the Section3 lookup fails for a non-zero Depth, nothing is set or registered.
        /// Otherwise the item is registered three times, in Tags, Labels and Indexes, in that
        /// order.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Nodes.NodeGroup node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section3().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    base.SetEntity(node);
                this.GetKind().Register(this);
                context.Labels().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Lists MapItem, QuantifiedNode and PrimaryItem, starting with the immediate base MapItem.
        /// </summary>
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Nodes.MapItem),
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::AnimationData.PrimaryItem)
        };
    }
    /// <summary>
    /// A NodeGroup2 subtype whose owner is a PathBuilder found in Section14.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class SecondaryItem : global::Nodes.NodeGroup2
    {
        private global::Nodes.PathBuilder parent;
        
        /// <summary>
        /// Lazily casts entity to PathBuilder and caches it; once the cache holds a value it is not
        /// refreshed.
        /// </summary>
        public global::Nodes.PathBuilder GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Nodes.PathBuilder)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Counters collection, or null while the node has no context.
        /// </summary>
        public global::Models.NeListDescriptor17 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Counters();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::AnimationData.SecondaryItem.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal SecondaryItem() { }
        
        /// <summary>
        /// Same guarded flow as the other nodes. After the type collection it registers in
        /// context.Ranks(), then in Indexes.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Nodes.PathBuilder node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section14().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    base.SetEntity(node);
                this.GetKind().Register(this);
                context.Ranks().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Lists the three types from the immediate base NodeGroup2 down to SecondaryItem.
        /// </summary>
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Nodes.NodeGroup2),
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::AnimationData.SecondaryItem)
        };
    }
}
namespace Nodes
{
    /// <summary>
    /// Holds no data members of its own; it only links a Limit owner from Section25 into the
    /// context.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class ReferenceHolder : global::Handlers.QuantifiedNode
    {
        private global::Models.Limit parent;
        
        /// <summary>
        /// Lazily casts entity to Limit and caches it; InvalidCastException if entity holds another
        /// type.
        /// </summary>
        public global::Models.Limit GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Models.Limit)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Handles collection, or null while the node has no context.
        /// </summary>
        public global::Models.NRListDescriptor56 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Handles();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.ReferenceHolder.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Unknown;
        }
        
        internal ReferenceHolder() { }
        
        /// <summary>
        /// Registers only in Handles and Indexes. A non-zero Depth without a matching Limit in
        /// Section25 leaves the holder detached.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Models.Limit node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section25().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    this.SetEntity(node);
                this.GetKind().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.ReferenceHolder)
        };
    }
}
namespace Nodes
{
    /// <summary>
    /// Serializable record with three tagged members, 91, 92 and 94; tags need not be consecutive,
    /// but each must stay unique in this contract.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class MetricsRecord : global::Handlers.QuantifiedNode
    {
        /// <summary>
        /// Owner cache filled by GetParent, typed as MappedEntry.
        /// </summary>
        private global::Handlers.MappedEntry parent;
        private long count;
        private uint slot;
        private uint index2;
        
        public global::Handlers.MappedEntry GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Handlers.MappedEntry)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Relations collection, or null while the node has no context.
        /// </summary>
        public global::Models.NrListDescriptor8 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Relations();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.MetricsRecord.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal MetricsRecord() { }
        
        /// <summary>
        /// The owner lookup uses Section6; otherwise the flow matches the other nodes.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Handlers.MappedEntry node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section6().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    this.SetEntity(node);
                this.GetKind().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Protobuf tag 91 and JSON key P91; a Count of 0 is the default and is not written by
        /// protobuf-net.
        /// </summary>
        [global::ProtoBuf.ProtoMember(91)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P91")]
        internal long Count
        {
            get
            {
                return this.count;
            }
            
            set
            {
                this.count = value;
            }
        }
        
        /// <summary>
        /// Plain read of Count.
        /// </summary>
        public long GetContainer()
        {
            return this.Count;
        }
        
        /// <summary>
        /// Stores Count, then notifies with Keycode.KX when a context is set.
        /// </summary>
        public void SetValue(long value)
        {
            this.Count = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.KX, value);
        }
        
        [global::ProtoBuf.ProtoMember(92)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P92")]
        internal uint Slot
        {
            get
            {
                return this.slot;
            }
            
            set
            {
                this.slot = value;
            }
        }
        
        /// <summary>
        /// Plain read of Slot.
        /// </summary>
        public uint GetValue()
        {
            return this.Slot;
        }
        
        /// <summary>
        /// Stores Slot, then notifies with Keycode.Kx; only the letter case tells this key apart
        /// from the one SetValue uses.
        /// </summary>
        public void SetSlot(uint value)
        {
            this.Slot = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Kx, value);
        }
        
        /// <summary>
        /// Backed by index2 and serialized under tag 94 and key P94.
        /// </summary>
        [global::ProtoBuf.ProtoMember(94)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P94")]
        internal uint Index2
        {
            get
            {
                return this.index2;
            }
            
            set
            {
                this.index2 = value;
            }
        }
        
        /// <summary>
        /// Plain read of Index2.
        /// </summary>
        public uint GetBonus()
        {
            return this.Index2;
        }
        
        /// <summary>
        /// Stores Index2 and notifies with Keycode.Ky.
        /// </summary>
        public void SetIndex(uint value)
        {
            this.Index2 = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Ky, value);
        }
        
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.MetricsRecord)
        };
    }
}
namespace AnimationData
{
    /// <summary>
    /// Another MapItem subtype, attaching to a Connector owner found in Section10.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class TertiaryItem : global::Nodes.MapItem
    {
        private global::Nodes.Connector parent;
        
        /// <summary>
        /// Lazily casts entity to Connector and caches it; InvalidCastException if entity holds
        /// another type.
        /// </summary>
        public global::Nodes.Connector GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Nodes.Connector)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Rows collection, or null while the node has no context.
        /// </summary>
        public global::Models.NFListDescriptor12 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Rows();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::AnimationData.TertiaryItem.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal TertiaryItem() { }
        
        /// <summary>
        /// Same three registrations as PrimaryItem (type collection, Labels, Indexes), but with
        /// Section10 and Rows.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Nodes.Connector node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section10().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    base.SetEntity(node);
                this.GetKind().Register(this);
                context.Labels().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Nodes.MapItem),
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::AnimationData.TertiaryItem)
        };
    }
}
namespace Nodes
{
    /// <summary>
    /// Entity with a list of related StatisticsRecord ids, a single selected id, a label and a tag
    /// list. The lists are wrapped lazily so that serialization works on plain arrays and lists.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class TaggedEntity : global::Handlers.QuantifiedNode
    {
        /// <summary>
        /// Owner cache filled by GetParent, typed as Channel.
        /// </summary>
        private global::Models.Channel parent;
        /// <summary>
        /// Created by GetNode from ids on first use. From then on it is the working copy, and ids
        /// is refreshed from it each time Ids is read.
        /// </summary>
        private global::Core.BoundCollection<global::Nodes.StatisticsRecord> idCollection;
        /// <summary>
        /// Wrapper over tags, created on the first GetTags call or Tags read; the Tags setter
        /// clears it so that the next read wraps the new list.
        /// </summary>
        private global::Core.SynchronizedList<string> tagList;
        private uint selectedId;
        /// <summary>
        /// An empty array rather than null, so GetNode always has an array to pass to LoadIds.
        /// </summary>
        private uint[] ids = new uint[0];
        private string label = global::Text2.Messages2.ct();
        /// <summary>
        /// Starts with one element from Messages2.ct(); the Tags getter compares against a list
        /// built the same way.
        /// </summary>
        private global::System.Collections.Generic.List<string> tags = new global::System.Collections.Generic.List<string>() { global::Text2.Messages2.ct() };
        
        public global::Models.Channel GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Models.Channel)(object)this.entity;
            return this.parent;
        }
        
        public global::Models.NSListDescriptor23 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Slots();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.TaggedEntity.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Unknown;
        }
        
        internal TaggedEntity() { }
        
        /// <summary>
        /// Looks up a Channel owner in Section17 for a non-zero Depth, then registers in Slots and
        /// Indexes.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Models.Channel node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section17().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    base.SetEntity(node);
                this.GetKind().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Builds the collection once, bound to this entity, and loads the ids held at that moment.
        /// A later assignment through the Ids setter only replaces the ids field and is not loaded
        /// into a collection that already exists.
        /// </summary>
        public global::Core.BoundCollection<global::Nodes.StatisticsRecord> GetNode()
        {
            if(this.idCollection == null)
            {
                this.idCollection = new global::Core.BoundCollection<global::Nodes.StatisticsRecord>(this);
                this.idCollection.LoadIds(this.ids);
            }
            return this.idCollection;
        }
        
        /// <summary>
        /// The getter pulls ids back out of the collection, creating it first if needed, and
        /// returns null instead of an empty array, so protobuf-net writes nothing. For example,
        /// once every id has been removed, ids becomes an empty array and the property reports
        /// null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(37)]
        [global::System.ComponentModel.DefaultValue(default(uint[]))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P37")]
        internal uint[] Ids
        {
            get
            {
                this.ids = this.GetNode().GetIds();
                if(this.ids.Length == 0)
                    return null;
                return this.ids;
            }
            
            set
            {
                this.ids = value;
            }
        }
        
        /// <summary>
        /// Resolves SelectedId through the context's Pages store. It returns null when SelectedId
        /// is 0, when there is no context, or when Store(SelectedId) is false; with SelectedId 7
        /// and Store(7) true it returns Lookup(7).
        /// </summary>
        public global::Nodes.StatisticsRecord Describe()
        {
            if(0u < this.SelectedId && ((global::Sessions.MessageBase)this).GetParent() != null && ((global::Handlers.EntityStoreBase<global::Nodes.StatisticsRecord>)((global::Sessions.MessageBase)this).GetParent().Pages()).Store(this.SelectedId))
                return ((global::Sessions.MessageBase)this).GetParent().Pages().Lookup(this.SelectedId);
            return null;
        }
        
        /// <summary>
        /// Stores the item's Index, or 0 for null, which Describe then treats as no selection.
        /// Unlike the other setters here, it passes null rather than the new value to RaiseChanges.
        /// </summary>
        public void SetSelectedItem(global::Nodes.StatisticsRecord item)
        {
            this.SelectedId = (uint)((null != item) ? item.Index : 0u);
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.jP, null);
        }
        
        /// <summary>
        /// Plain storage. Assigning it directly raises no notification; only SetSelectedItem does.
        /// </summary>
        [global::ProtoBuf.ProtoMember(38)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P38")]
        internal uint SelectedId
        {
            get
            {
                return this.selectedId;
            }
            
            set
            {
                this.selectedId = value;
            }
        }
        
        /// <summary>
        /// Protobuf tag 39 and JSON key P39, with a declared default of an empty string.
        /// </summary>
        [global::ProtoBuf.ProtoMember(39), global::System.ComponentModel.DefaultValue("")]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P39")]
        internal string Label
        {
            get
            {
                return this.label;
            }
            
            set
            {
                this.label = value;
            }
        }
        
        /// <summary>
        /// Plain read of Label.
        /// </summary>
        public string GetBonus()
        {
            return this.Label;
        }
        
        /// <summary>
        /// Stores Label and notifies with Keycode.Kf when a context is set; a null value is stored
        /// as given.
        /// </summary>
        public void SetLabel(string value)
        {
            this.Label = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Kf, value);
        }
        
        /// <summary>
        /// Locks on the current tags list so that two threads cannot each create a wrapper. Callers
        /// get the shared SynchronizedList, so every caller of GetTags receives the same instance
        /// until the Tags setter replaces it.
        /// </summary>
        public global::System.Collections.Generic.ICollection<string> GetTags()
        {
            lock(this.tags)
            {
                if(this.tagList == null)
                    this.tagList = new global::Core.SynchronizedList<string>(this, this.tags);
            }
            return this.tagList;
        }
        
        /// <summary>
        /// The getter makes sure the wrapper exists, then serializes whatever GetChangesFrom
        /// returns when compared against a one-element list built with Messages2.ct(), the same
        /// contents the field starts with.
        /// </summary>
        [global::ProtoBuf.ProtoMember(40)]
        [global::System.ComponentModel.DefaultValue(default(string[]))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P40")]
        internal global::System.Collections.Generic.List<string> Tags
        {
            get
            {
                lock(this.tags)
                {
                    if(this.tagList == null)
                        this.tagList = new global::Core.SynchronizedList<string>(this, this.tags);
                }
                return null == this.tagList ? null : this.tagList.GetChangesFrom(new global::System.Collections.Generic.List<string>(new string[]{global::Text2.Messages2.ct()}));
            }
            
            // A null assignment becomes an empty list, so tags is never null and can always be
            // locked on. Clearing tagList makes the next read wrap the newly assigned list.
            set
            {
                lock(this.tags)
                {
                    if(null != value)
                        this.tags = value;
                    else
                        this.tags = new global::System.Collections.Generic.List<string>();
                    this.tagList = null;
                }
            }
        }
        
        /// <summary>
        /// Shared static chain, passed to RaiseChanges by every setter of this class.
        /// </summary>
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.TaggedEntity)
        };
    }
}
namespace Nodes
{
    /// <summary>
    /// Record with no owning entity: it is attached only to a context and carries three tagged
    /// numeric members.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class TimedRecord2 : global::Handlers.QuantifiedNode
    {
        private long ticks;
        private long duration;
        private uint sequence;
        
        /// <summary>
        /// Always throws InvalidOperationException with a message from Messages2.aEd(). The context
        /// is still reachable through the base MessageBase.GetParent(), which GetKind uses.
        /// </summary>
        public object GetParent()
        {
            throw new global::System.InvalidOperationException(global::Text2.Messages2.aEd());
        }
        
        /// <summary>
        /// Returns the context's Tokens collection, or null while the node has no context.
        /// </summary>
        public global::Models.NsListDescriptor31 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Tokens();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.TimedRecord2.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal TimedRecord2() { }
        
        /// <summary>
        /// Makes no Depth lookup and so has no early return: any non-null context attaches the
        /// record and registers it in Tokens and Indexes.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                base.SetParent(context);
                this.GetKind().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Protobuf tag 50 and JSON key P50; a value of 0 is not written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(50)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P50")]
        internal long Ticks
        {
            get
            {
                return this.ticks;
            }
            
            set
            {
                this.ticks = value;
            }
        }
        
        /// <summary>
        /// Plain read of Ticks.
        /// </summary>
        public long GetContainer()
        {
            return this.Ticks;
        }
        
        /// <summary>
        /// Stores Ticks and notifies with Keycode.KJ when a context is set.
        /// </summary>
        public void SetValue(long value)
        {
            this.Ticks = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.KJ, value);
        }
        
        [global::ProtoBuf.ProtoMember(89)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P89")]
        internal long Duration
        {
            get
            {
                return this.duration;
            }
            
            set
            {
                this.duration = value;
            }
        }
        
        /// <summary>
        /// Plain read of Duration.
        /// </summary>
        public long GetValue()
        {
            return this.Duration;
        }
        
        /// <summary>
        /// Writes Duration, not a bonus field, and notifies with Keycode.KW.
        /// </summary>
        public void SetBonus(long value)
        {
            this.Duration = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.KW, value);
        }
        
        [global::ProtoBuf.ProtoMember(90)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P90")]
        internal uint Sequence
        {
            get
            {
                return this.sequence;
            }
            
            set
            {
                this.sequence = value;
            }
        }
        
        /// <summary>
        /// Plain read of Sequence.
        /// </summary>
        public uint GetBonus()
        {
            return this.Sequence;
        }
        
        /// <summary>
        /// Stores Sequence and notifies with Keycode.Kw.
        /// </summary>
        public void SetSequence(uint value)
        {
            this.Sequence = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.Kw, value);
        }
        
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.TimedRecord2)
        };
    }
}
namespace Nodes
{
    /// <summary>
    /// Record carrying a name and a numeric version, attached to an Anchor owner found in
    /// Section15.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public sealed class NamedRecord : global::Handlers.QuantifiedNode
    {
        private global::Models.Anchor parent;
        private long version;
        /// <summary>
        /// Starts from Messages2.ct(), while the declared default on Name is an empty string.
        /// </summary>
        private string name = global::Text2.Messages2.ct();
        
        /// <summary>
        /// Lazily casts entity to Anchor and caches it; InvalidCastException if entity holds
        /// another type.
        /// </summary>
        public global::Models.Anchor GetParent()
        {
            if((global::Core.ModelEntity)null == (global::Core.ModelEntity)this.parent)
                this.parent = (global::Models.Anchor)(object)this.entity;
            return this.parent;
        }
        
        /// <summary>
        /// Returns the context's Markers collection, or null while the node has no context.
        /// </summary>
        public global::Models.NTListDescriptor20 GetKind()
        {
            if(((global::Sessions.MessageBase)this).GetParent() == null)
                return null;
            return ((global::Sessions.MessageBase)this).GetParent().Markers();
        }
        
        internal override global::System.Type[] GetBindingTypes()
        {
            return global::Nodes.NamedRecord.bindingTypes;
        }
        
        internal override global::Core.ObjectContext.LoadState GetBinding()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        internal NamedRecord() { }
        
        /// <summary>
        /// Same guarded flow: Section15 lookup, SetParent, SetEntity, then registration in Markers
        /// and Indexes.
        /// </summary>
        internal override void Attach(global::Core.ObjectContext context)
        {
            if(context != null)
            {
                global::Models.Anchor node = null;
                if(0u < this.Depth)
                {
                    node = context.Store.Section15().Find(this.Depth);
                    if((global::Core.ModelEntity)null == (global::Core.ModelEntity)node)
                        return;
                }
                base.SetParent(context);
                if(0u < this.Depth && context != null)
                    this.SetEntity(node);
                this.GetKind().Register(this);
                context.Indexes().Register(this);
            }
        }
        
        /// <summary>
        /// Protobuf tag 29 and JSON key P29.
        /// </summary>
        [global::ProtoBuf.ProtoMember(29), global::System.ComponentModel.DefaultValue("")]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P29")]
        internal string Name
        {
            get
            {
                return this.name;
            }
            
            set
            {
                this.name = value;
            }
        }
        
        /// <summary>
        /// Plain read of Name.
        /// </summary>
        public string GetContainer()
        {
            return this.Name;
        }
        
        /// <summary>
        /// Stores Name and notifies with Keycode.KC when a context is set.
        /// </summary>
        public void SetName(string value)
        {
            this.Name = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.KC, value);
        }
        
        /// <summary>
        /// Protobuf tag 138 and JSON key P138; a Version of 0 is not written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(138)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        [global::Behaviors.JsonMemberAttribute(PropertyName="P138")]
        internal long Version
        {
            get
            {
                return this.version;
            }
            
            set
            {
                this.version = value;
            }
        }
        
        /// <summary>
        /// Plain read of Version.
        /// </summary>
        public long GetValue()
        {
            return this.Version;
        }
        
        /// <summary>
        /// Writes Version, the only long member, and notifies with Keycode.kQ.
        /// </summary>
        public void SetValue(long value)
        {
            this.Version = value;
            if(((global::Sessions.MessageBase)this).GetParent() != null)
                ((global::Sessions.MessageBase)this).GetParent().RaiseChanges(global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), this, global::Core.Keycode.kQ, value);
        }
        
        private static global::System.Type[] bindingTypes = new System.Type[]
        {
            typeof(global::Handlers.QuantifiedNode),
            typeof(global::Nodes.NamedRecord)
        };
    }
}
namespace Core
{
    /// <summary>
    /// Creates node instances from a runtime Type, which lets their internal constructors be
    /// reached through a single entry point.
    /// </summary>
    internal static class TypeFactory
    {
        /// <summary>
        /// Compares types by exact equality, one check after another. A subtype of a listed type,
        /// or any unlisted type such as QuantifiedNode, gets null rather than an instance;
        /// typeof(ExtendedEntity) builds an ExtendedEntity, not an EntityBase, even though
        /// EntityBase is checked first.
        /// </summary>
        public static object CreateInstance(global::System.Type type)
        {
            if(type == typeof(global::Nodes.StatisticsRecord))
                return new global::Nodes.StatisticsRecord();
            if(type == typeof(global::AnimationData.PrimaryItem))
                return new global::AnimationData.PrimaryItem();
            if(type == typeof(global::Nodes.NodeGroup2))
                return new global::Nodes.NodeGroup2();
            if(type == typeof(global::Nodes.MetricsRecord))
                return new global::Nodes.MetricsRecord();
            if(type == typeof(global::Nodes.StatsRecord))
                return new global::Nodes.StatsRecord();
            if(type == typeof(global::Nodes.Importer))
                return new global::Nodes.Importer();
            if(type == typeof(global::AnimationData.TertiaryItem))
                return new global::AnimationData.TertiaryItem();
            if(type == typeof(global::Nodes.Unit))
                return new global::Nodes.Unit();
            if(type == typeof(global::Nodes.MapItem))
                return new global::Nodes.MapItem();
            if(type == typeof(global::AnimationData.SecondaryItem))
                return new global::AnimationData.SecondaryItem();
            if(type == typeof(global::Nodes.NamedRecord))
                return new global::Nodes.NamedRecord();
            if(type == typeof(global::Nodes.Placement))
                return new global::Nodes.Placement();
            if(type == typeof(global::Nodes.TaggedEntity))
                return new global::Nodes.TaggedEntity();
            if(type == typeof(global::Nodes.TimedRecord2))
                return new global::Nodes.TimedRecord2();
            if(type == typeof(global::Nodes.TimedRecord))
                return new global::Nodes.TimedRecord();
            if(type == typeof(global::Nodes.Exporter))
                return new global::Nodes.Exporter();
            if(type == typeof(global::Nodes.ProducerEffect))
                return new global::Nodes.ProducerEffect();
            if(type == typeof(global::AnimationData.TimedNode))
                return new global::AnimationData.TimedNode();
            if(type == typeof(global::Nodes.EntityBase))
                return new global::Nodes.EntityBase();
            if(type == typeof(global::AnimationData.ExtendedEntity))
                return new global::AnimationData.ExtendedEntity();
            if(type == typeof(global::Nodes.ReferenceHolder))
                return new global::Nodes.ReferenceHolder();
            // Reached for any type not listed above, so callers must handle a null result.
            return null;
        }
    }
}
namespace Models
{
    /// <summary>
    /// Store whose element type is Exporter, as the generic argument and both type overrides state;
    /// it reports Stale as its location.
    /// </summary>
    public class PrimaryItemList : global::Handlers.EntityStoreBase<global::Nodes.Exporter>, global::Sessions.IEntityContainer, global::Core.IResourceInfo
    {
        public override global::Core.ObjectContext.LoadState GetLocation()
        {
            return global::Core.ObjectContext.LoadState.Stale;
        }
        
        /// <summary>
        /// Overrides a virtual GetType declared by the base store; object.GetType cannot be
        /// overridden, so a call through an object-typed reference still returns PrimaryItemList's
        /// runtime type.
        /// </summary>
        public override global::System.Type GetType()
        {
            return typeof(global::Nodes.Exporter);
        }
        
        /// <summary>
        /// Returns the list type matching the element type, List&lt;Exporter&gt;.
        /// </summary>
        public override global::System.Type GetKind()
        {
            return typeof(global::System.Collections.Generic.List<global::Nodes.Exporter>);
        }
        
        /// <summary>
        /// Internal, so only code in this assembly constructs it with its ObjectContext; the value
        /// 50u goes to the base store unchanged.
        /// </summary>
        internal PrimaryItemList(global::Core.ObjectContext context) : base(context, 50u) { }
    }
    /// <summary>
    /// Store of Importer elements that reports Unknown as its location, with List&lt;Importer&gt;
    /// as its list type.
    /// </summary>
    public class SecondaryItemList : global::Handlers.EntityStoreBase<global::Nodes.Importer>, global::Sessions.IEntityContainer, global::Core.IResourceInfo
    {
        public override global::Core.ObjectContext.LoadState GetLocation()
        {
            return global::Core.ObjectContext.LoadState.Unknown;
        }
        
        /// <summary>
        /// Overrides the base store's GetType to return Importer; a call through an object-typed
        /// reference still reaches object.GetType.
        /// </summary>
        public override global::System.Type GetType()
        {
            return typeof(global::Nodes.Importer);
        }
        
        public override global::System.Type GetKind()
        {
            return typeof(global::System.Collections.Generic.List<global::Nodes.Importer>);
        }
        
        /// <summary>
        /// Internal constructor that passes the context and 11u to the base store.
        /// </summary>
        internal SecondaryItemList(global::Core.ObjectContext context) : base(context, 11u) { }
    }
}
