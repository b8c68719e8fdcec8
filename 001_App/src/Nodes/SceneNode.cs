/*
 * Block-derived entity holding an opacity, an offset and two index lists for materials and
 * targets, each serialized as a numbered protobuf member and a P-named JSON member. Both lists
 * resolve lazily through the owner options' Section6 registry into cached collections. Attaching
 * registers the node in the Section22 NodeTable, the Section13 block registry and Section1.
 */
using System;
using System.Collections.Generic;
using Behaviors;
using ProtoBuf;
using global::Core;
using global::Handlers;
using global::Models;
using global::AnimationData;
namespace Nodes
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class SceneNode : Handlers.Block
    {
        /// <summary>
        /// These two caches are built once, by GetOwner and by Targets; each is null until its
        /// first call.
        /// </summary>
        private System.Collections.Generic.ICollection<Handlers.MappedEntry> materials;
        
        private System.Collections.Generic.ICollection<Handlers.MappedEntry> targets;
        
        /// <summary>
        /// Starts at 1, matching the declared default of "1" on Opacity2.
        /// </summary>
        private float opacity = 1;
        
        private float offset;
        
        private uint[] materialIndices;
        
        private uint[] targetIndices;
        public override System.Type GetModelType()
        {
            return typeof(AnimationData.TimedNode);
        }
        /// <summary>
        /// Null when no owner is set, otherwise the owner's Section22 table.
        /// </summary>
        public Models.NodeTable HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section22();
        }
        internal SceneNode()
        {
        }
        /// <summary>
        /// Null options are ignored; SetOwner must come first because HasModelType reads the owner,
        /// and calling SetHandle on a null table would fail.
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
                o.Section13().SetHandle(((Handlers.Block)(this)));
                o.Section1().SetHandle(((Sessions.RequirementNode)(this)));
            }
        }
        /// <summary>
        /// Protobuf field 58, JSON P58; the getter is private, so only GetOwner reads it.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P58")]
        [ProtoBuf.ProtoMemberAttribute(58)]
        internal uint[] MaterialIndices
        {
            private get
            {
                return this.materialIndices;
            }
            set
            {
                this.materialIndices = value;
            }
        }
        /// <summary>
        /// Returns the resolved materials, not the options. It hides the base GetOwner, so the
        /// lookup below casts to Core.ModelEntity to reach the options.
        /// </summary>
        public System.Collections.Generic.ICollection<Handlers.MappedEntry> GetOwner()
        {
            if ((null == ((object)(this.materials))))
            {
                // Double-checked locking on syncLock, so only one thread builds the collection.
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.materials))))
                    {
                        // Null indices give an empty collection.
                        int o = (null != ((object)(this.MaterialIndices))) ? this.MaterialIndices.Length : 0;
                        System.Collections.Generic.List<Handlers.MappedEntry> p = new System.Collections.Generic.List<Handlers.MappedEntry>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Handlers.MappedEntry r = ((Core.ModelEntity)(this)).GetOwner().Section6().Find(this.MaterialIndices[iteration]);
                            // Indices with no match are dropped, and duplicates are kept: {4, 8,
                            // 4} with all found yields three entries, and with 8 missing, two.
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        // Cached for good; later changes to MaterialIndices are ignored.
                        this.materials = new Algorithms.ReadOnlyList2<Handlers.MappedEntry>(p);
                    }
                }
            }
            return this.materials;
        }
        /// <summary>
        /// Protobuf field 59, JSON P59; the declared default is 1.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P59")]
        [ProtoBuf.ProtoMemberAttribute(59)]
        [System.ComponentModel.DefaultValueAttribute(typeof(float), "1")]
        public float Opacity2
        {
            get
            {
                return this.opacity;
            }
            internal set
            {
                this.opacity = value;
            }
        }
        /// <summary>
        /// Protobuf field 70, JSON P70; only Targets reads it.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P70")]
        [ProtoBuf.ProtoMemberAttribute(70)]
        internal uint[] TargetIndices
        {
            private get
            {
                return this.targetIndices;
            }
            set
            {
                this.targetIndices = value;
            }
        }
        /// <summary>
        /// Same lazy, locked build as GetOwner, but over TargetIndices, also against Section6.
        /// Indices with no match are skipped, and the result is fixed after the first call.
        /// </summary>
        public System.Collections.Generic.ICollection<Handlers.MappedEntry> Targets()
        {
            if ((null == ((object)(this.targets))))
            {
                lock (this.syncLock)
                {
                    if ((null == ((object)(this.targets))))
                    {
                        int o = (null != ((object)(this.TargetIndices))) ? this.TargetIndices.Length : 0;
                        System.Collections.Generic.List<Handlers.MappedEntry> p = new System.Collections.Generic.List<Handlers.MappedEntry>(o);
                        for (int iteration = 0; (iteration < o); iteration++)
                        {
                            Handlers.MappedEntry r = ((Core.ModelEntity)(this)).GetOwner().Section6().Find(this.TargetIndices[iteration]);
                            if ((null != r))
                            {
                                p.Add(r);
                            }
                        }
                        this.targets = new Algorithms.ReadOnlyList2<Handlers.MappedEntry>(p);
                    }
                }
            }
            return this.targets;
        }
        /// <summary>
        /// Protobuf field 73, JSON P73; the declared default of 0.0 is the field's initial value.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P73")]
        [ProtoBuf.ProtoMemberAttribute(73)]
        [System.ComponentModel.DefaultValueAttribute(typeof(float), "0.0")]
        public float Offset
        {
            get
            {
                return this.offset;
            }
            internal set
            {
                this.offset = value;
            }
        }
    }
}
