/*
 * Model entity for a node with a parent, children, secondary nodes, tags and inputs. Each of these
 * is stored as serialized uint indices and resolved lazily into a cached collection through
 * registries on the owner options: Section1 for the parent and children, and Section7, Section5
 * and Section6 for the rest. It also carries a revision and a label. Attaching registers it in the
 * Section12 list and in Section1, which makes it one of the entries that parent and child lookups
 * search.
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
    public sealed class Component2 : Sessions.RequirementNode
    {
        /// <summary>
        /// Cached parent resolved from parentIndex; null while the index is 0 or no match has been
        /// found yet.
        /// </summary>
        private Sessions.RequirementNode parent;
        
        /// <summary>
        /// Children resolved from childIndices, built once by Children().
        /// </summary>
        private System.Collections.Generic.ICollection<Sessions.RequirementNode> children;
        
        /// <summary>
        /// Starts at 1, matching the DefaultValue on Revision.
        /// </summary>
        private uint revision = 1;
        
        private uint[] linkIndices;
        
        private uint[] tagIndices;
        
        /// <summary>
        /// These three caches follow the same rule: null until their accessor first runs, then kept
        /// as built.
        /// </summary>
        private System.Collections.Generic.ICollection<Handlers.CostedNode> secondaryNodes;
        
        private System.Collections.Generic.ICollection<Handlers.LinkedNode> tags;
        
        private System.Collections.Generic.ICollection<Handlers.MappedEntry> inputs;
        
        /// <summary>
        /// The initial label comes from Text2.Messages2.GetText().
        /// </summary>
        private string label = Text2.Messages2.GetText();
        
        private uint[] childIndices;
        
        private uint parentIndex;
        
        private uint[] inputIndices;
        public override System.Type GetModelType()
        {
            return typeof(Nodes.Unit);
        }
        /// <summary>
        /// Returns null when no owner is set, otherwise the owner's Section12 list.
        /// </summary>
        public Handlers.LabelList HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section12();
        }
        internal Component2()
        {
        }
        /// <summary>
        /// Null options are ignored. SetOwner must precede HasModelType, which returns null without
        /// an owner. The LabelList is cast to EntityRegistry&lt;Component2&gt; so this node is
        /// registered through that registry's SetHandle.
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
                ((Handlers.EntityRegistry<Component2>)(this.HasModelType())).SetHandle(this);
                o.Section1().SetHandle(((Sessions.RequirementNode)(this)));
            }
        }
        /// <summary>
        /// Protobuf field 12, JSON P12; 0 means no parent and is the declared default, so
        /// protobuf-net can skip writing it.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P12")]
        [ProtoBuf.ProtoMemberAttribute(12)]
        [System.ComponentModel.DefaultValueAttribute(0)]
        internal uint ParentIndex
        {
            get
            {
                return this.parentIndex;
            }
            set
            {
                this.parentIndex = value;
            }
        }
        /// <summary>
        /// Hides the base GetOwner; the body casts to Core.ModelEntity to reach the options. It
        /// searches Section1 only when ParentIndex is nonzero and nothing is cached, so a missing
        /// parent is looked up again on each call, while a parent that was found is never re-read.
        /// </summary>
        public Sessions.RequirementNode GetOwner()
        {
            if ((0u < this.ParentIndex) && (null == ((object)(this.parent))))
            {
                this.parent = ((Core.ModelEntity)(this)).GetOwner().Section1().Find(this.ParentIndex);
            }
            return this.parent;
        }
        /// <summary>
        /// Protobuf field 13, JSON P13; the declared default is 1 rather than 0.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P13")]
        [ProtoBuf.ProtoMemberAttribute(13)]
        [System.ComponentModel.DefaultValueAttribute(1)]
        public uint Revision
        {
            get
            {
                return this.revision;
            }
            internal set
            {
                this.revision = value;
            }
        }
        /// <summary>
        /// Internal setter, private getter: filled from outside, read only by Children().
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P14")]
        [ProtoBuf.ProtoMemberAttribute(14)]
        internal uint[] ChildIndices
        {
            private get
            {
                return this.childIndices;
            }
            set
            {
                this.childIndices = value;
            }
        }
        /// <summary>
        /// Resolves ChildIndices against Section1, the same registry used for the parent.
        /// </summary>
        public System.Collections.Generic.ICollection<Sessions.RequirementNode> Children()
        {
            if ((null == ((object)(this.children))))
            {
                // Double-checked locking on syncLock keeps concurrent first calls from building
                // two collections.
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.children))))
                    {
                        // A null index array yields an empty collection.
                        int o = (null != ((object)(this.ChildIndices))) ? this.ChildIndices.Length : 0;
                        Algorithms.ItemBuffer<Sessions.RequirementNode> p = new Algorithms.ItemBuffer<Sessions.RequirementNode>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Sessions.RequirementNode r = ((Core.ModelEntity)(this)).GetOwner().Section1().Find(this.ChildIndices[iteration]);
                            // Unknown indices are skipped: {2, 7} with only 2 registered gives one
                            // child.
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        // Built once; later changes to ChildIndices are not picked up.
                        this.children = new Algorithms.ReadOnlyList2<Sessions.RequirementNode>(p);
                    }
                }
            }
            return this.children;
        }
        /// <summary>
        /// Raw keys for GetSecondaryNodes, looked up in Section7.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P16")]
        [ProtoBuf.ProtoMemberAttribute(16)]
        internal uint[] LinkIndices
        {
            private get
            {
                return this.linkIndices;
            }
            set
            {
                this.linkIndices = value;
            }
        }
        /// <summary>
        /// Same lazy, locked pattern as Children, but it searches Section7 and fills a plain List
        /// before wrapping it. Null indices give an empty result, and indices with no match are
        /// dropped.
        /// </summary>
        public System.Collections.Generic.ICollection<Handlers.CostedNode> GetSecondaryNodes()
        {
            if ((null == ((object)(this.secondaryNodes))))
            {
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.secondaryNodes))))
                    {
                        int o = (null != ((object)(this.LinkIndices))) ? this.LinkIndices.Length : 0;
                        System.Collections.Generic.List<Handlers.CostedNode> p = new System.Collections.Generic.List<Handlers.CostedNode>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Handlers.CostedNode r = ((Core.ModelEntity)(this)).GetOwner().Section7().Find(this.LinkIndices[iteration]);
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        this.secondaryNodes = new Algorithms.ReadOnlyList2<Handlers.CostedNode>(p);
                    }
                }
            }
            return this.secondaryNodes;
        }
        /// <summary>
        /// Protobuf field 46, JSON P46; only Tags2 reads it.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P46")]
        [ProtoBuf.ProtoMemberAttribute(46)]
        internal uint[] TagIndices
        {
            private get
            {
                return this.tagIndices;
            }
            set
            {
                this.tagIndices = value;
            }
        }
        /// <summary>
        /// Resolves TagIndices through Section5 once, under syncLock, skipping indices with no
        /// match.
        /// </summary>
        public System.Collections.Generic.ICollection<Handlers.LinkedNode> Tags2()
        {
            if ((null == ((object)(this.tags))))
            {
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.tags))))
                    {
                        int o = (null != ((object)(this.TagIndices))) ? this.TagIndices.Length : 0;
                        Algorithms.ItemBuffer<Handlers.LinkedNode> p = new Algorithms.ItemBuffer<Handlers.LinkedNode>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Handlers.LinkedNode r = ((Core.ModelEntity)(this)).GetOwner().Section5().Find(this.TagIndices[iteration]);
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        this.tags = new Algorithms.ReadOnlyList2<Handlers.LinkedNode>(p);
                    }
                }
            }
            return this.tags;
        }
        /// <summary>
        /// Protobuf field 143, JSON P143; the declared default is the empty string.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P143")]
        [ProtoBuf.ProtoMemberAttribute(143)]
        [System.ComponentModel.DefaultValueAttribute(typeof(string), "")]
        public string Label
        {
            get
            {
                return this.label;
            }
            internal set
            {
                this.label = value;
            }
        }
        /// <summary>
        /// Raw keys for Inputs, looked up in Section6.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P147")]
        [ProtoBuf.ProtoMemberAttribute(147)]
        internal uint[] InputIndices
        {
            private get
            {
                return this.inputIndices;
            }
            set
            {
                this.inputIndices = value;
            }
        }
        /// <summary>
        /// Resolves InputIndices through Section6 once, under syncLock. For example, three indices
        /// of which one is unknown give two inputs, in index order.
        /// </summary>
        public System.Collections.Generic.ICollection<Handlers.MappedEntry> Inputs()
        {
            if ((null == ((object)(this.inputs))))
            {
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.inputs))))
                    {
                        int o = (null != ((object)(this.InputIndices))) ? this.InputIndices.Length : 0;
                        System.Collections.Generic.List<Handlers.MappedEntry> p = new System.Collections.Generic.List<Handlers.MappedEntry>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Handlers.MappedEntry r = ((Core.ModelEntity)(this)).GetOwner().Section6().Find(this.InputIndices[iteration]);
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        this.inputs = new Algorithms.ReadOnlyList2<Handlers.MappedEntry>(p);
                    }
                }
            }
            return this.inputs;
        }
    }
}
