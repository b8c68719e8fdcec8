/*
 * Model entity carrying a single Threshold value; attaching it to options registers it in the
 * owner's Section25 LimitTable and in Section1.
 */
using System;
using Behaviors;
using ProtoBuf;
using global::Handlers;
using global::Models;
using global::Nodes;
namespace Models
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class Limit : Sessions.RequirementNode
    {
        /// <summary>
        /// Starts at 100, the same number declared by the DefaultValue on Threshold.
        /// </summary>
        private double threshold = 100;
        public override System.Type GetModelType()
        {
            return typeof(Nodes.ReferenceHolder);
        }
        /// <summary>
        /// Null before an owner is set, otherwise the owner's Section25 table.
        /// </summary>
        public LimitTable HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section25();
        }
        internal Limit()
        {
        }
        /// <summary>
        /// Null options are ignored; SetOwner goes first because HasModelType needs the owner to
        /// return a table.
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
        /// Protobuf field 208, JSON P208; only code inside the assembly can set it.
        /// </summary>
        [Behaviors.JsonMemberAttribute(PropertyName="P208")]
        [ProtoBuf.ProtoMemberAttribute(208)]
        [System.ComponentModel.DefaultValueAttribute(100f)]
        public double Threshold
        {
            get
            {
                return this.threshold;
            }
            internal set
            {
                this.threshold = value;
            }
        }
    }
}
