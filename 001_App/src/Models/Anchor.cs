/*
 * Model entity that, once attached to options, registers itself in its owner's Section15
 * AnchorTable and in the Section1 registry that the other node types here also use.
 */
using System;
using Behaviors;
using ProtoBuf;
using global::Handlers;
using global::Nodes;
namespace Models
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class Anchor : Sessions.RequirementNode
    {
        public override System.Type GetModelType()
        {
            return typeof(Nodes.NamedRecord);
        }
        /// <summary>
        /// Returns null until an owner is set, afterwards the owner's Section15 table.
        /// </summary>
        public AnchorTable HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section15();
        }
        internal Anchor()
        {
        }
        /// <summary>
        /// Null options are ignored. SetOwner must run first, since HasModelType returns null
        /// without an owner and SetHandle would then fail.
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
    }
}
