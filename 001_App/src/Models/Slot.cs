/*
 * Model entity with no data of its own; once attached, it registers in the owner's Section11
 * SlotTable and in Section1.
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
    public sealed class Slot : Sessions.RequirementNode
    {
        /// <summary>
        /// Returns null, unlike the other node types here, which each name a model type.
        /// </summary>
        public override System.Type GetModelType()
        {
            return null;
        }
        public SlotTable HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section11();
        }
        internal Slot()
        {
        }
        /// <summary>
        /// Null options are ignored; the owner must be set before HasModelType can return the
        /// table.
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
