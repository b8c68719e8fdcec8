/*
 * Model entity holding an owner index, output indices, a name and aliases, each serialized as a
 * numbered protobuf member and a P-named JSON member. GetOwner and GetLinkedNodes turn the indices
 * into ValueRange objects lazily through the owner options' Section2 registry and cache them.
 * Attaching registers the channel in the Section17 table and in Section1.
 */
using System;
using System.Collections.Generic;
using Behaviors;
using global::Handlers;
using global::Models;
using global::Nodes;
namespace Models
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class Channel : Sessions.RequirementNode
    {
        /// <summary>
        /// Raw owner key as serialized; 0 means no owner.
        /// </summary>
        private uint ownerIndex;
        
        /// <summary>
        /// Cache of the ValueRange resolved from ownerIndex; null until a lookup succeeds.
        /// </summary>
        private Handlers.ValueRange owner;
        
        private uint[] outputIndices;
        
        /// <summary>
        /// Built once from outputIndices by GetLinkedNodes; null before the first call.
        /// </summary>
        private System.Collections.Generic.ICollection<Handlers.ValueRange> linkedNodes;
        
        /// <summary>
        /// Starts as a one-element list holding whatever Text2.Messages2.GetText() returns.
        /// </summary>
        private System.Collections.Generic.List<string> aliases = new System.Collections.Generic.List<string>() {
                Text2.Messages2.GetText()};
        
        private string name = Text2.Messages2.GetText();
        public override System.Type GetModelType()
        {
            return typeof(Nodes.TaggedEntity);
        }
        public ChannelListTable HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section17();
        }
        internal Channel()
        {
        }
        /// <summary>
        /// Null options are ignored; SetOwner comes first because HasModelType reads the owner and
        /// would otherwise return null.
        /// </summary>
        internal override void AttachTo(Core.ReportOptions o)
        {
            if ((null == ((object)(o))))
            {
                return;
            }
            else
            {
                ((Core.ModelEntity)(this)).SetOwner(o);
                this.HasModelType().SetHandle(this);
                o.Section1().SetHandle(((Sessions.RequirementNode)(this)));
            }
        }
        /// <summary>
        /// Protobuf field 41, JSON P41; a value of 0 leaves GetOwner returning null.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P41")]
        [ProtoBuf.ProtoMemberAttribute(41)]
        [System.ComponentModel.DefaultValueAttribute(0)]
        internal uint OwnerIndex
        {
            get
            {
                return this.ownerIndex;
            }
            set
            {
                this.ownerIndex = value;
            }
        }
        /// <summary>
        /// Hides the base GetOwner, which is why the code casts to Core.ModelEntity to reach the
        /// options. The lookup runs only for a nonzero index with nothing cached, so a failed
        /// lookup is retried on the next call, while a cached value ignores later changes to
        /// OwnerIndex.
        /// </summary>
        public Handlers.ValueRange GetOwner()
        {
            if ((0u < this.OwnerIndex) && (null == ((object)(this.owner))))
            {
                this.owner = ((Core.ModelEntity)(this)).GetOwner().Section2().Find(this.OwnerIndex);
            }
            return this.owner;
        }
        /// <summary>
        /// Internal setter, private getter: outside code fills the indices, but only GetLinkedNodes
        /// reads them.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P42")]
        [ProtoBuf.ProtoMemberAttribute(42)]
        internal uint[] OutputIndices
        {
            private get
            {
                return this.outputIndices;
            }
            set
            {
                this.outputIndices = value;
            }
        }
        public System.Collections.Generic.ICollection<Handlers.ValueRange> GetLinkedNodes()
        {
            // Double-checked locking on syncLock, so concurrent first calls build the collection
            // only once.
            if ((null == ((object)(this.linkedNodes))))
            {
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.linkedNodes))))
                    {
                        // Null indices give an empty collection.
                        int o = (null != ((object)(this.OutputIndices))) ? this.OutputIndices.Length : 0;
                        Algorithms.ItemBuffer<Handlers.ValueRange> p = new Algorithms.ItemBuffer<Handlers.ValueRange>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Handlers.ValueRange r = ((Core.ModelEntity)(this)).GetOwner().Section2().Find(this.OutputIndices[iteration]);
                            // Indices with no match are dropped: for {3, 9, 5} with 9 unknown, the
                            // result holds two entries, in order 3 then 5.
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        // Cached for good; later changes to OutputIndices do not rebuild it.
                        this.linkedNodes = new Algorithms.ReadOnlyList2<Handlers.ValueRange>(p);
                    }
                }
            }
            return this.linkedNodes;
        }
        [Behaviors.JsonMemberAttribute(PropertyName="P43")]
        [ProtoBuf.ProtoMemberAttribute(43)]
        [System.ComponentModel.DefaultValueAttribute(typeof(string), "")]
        public string Name2
        {
            get
            {
                return this.name;
            }
            internal set
            {
                this.name = value;
            }
        }
        [Behaviors.JsonMemberAttribute(PropertyName="P44")]
        [ProtoBuf.ProtoMemberAttribute(44)]
        public System.Collections.Generic.List<string> Aliases
        {
            get
            {
                return this.aliases;
            }
            internal set
            {
                this.aliases = value;
            }
        }
    }
}
