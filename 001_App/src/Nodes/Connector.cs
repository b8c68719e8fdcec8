/*
 * Block-derived entity that, when attached to options, registers itself in three places: its
 * Section10 ConnectorListTable, the Section13 block registry and the Section1 registry.
 */
using System;
using Behaviors;
using ProtoBuf;
using global::Core;
using global::Handlers;
using global::Models;
using global::AnimationData;
namespace Nodes
{
    [ProtoBuf.ProtoContractAttribute()]
    public sealed class Connector : Handlers.Block
    {
        public override System.Type GetModelType()
        {
            return typeof(AnimationData.TertiaryItem);
        }
        /// <summary>
        /// Null until an owner is set, then the owner's Section10 table.
        /// </summary>
        public Models.ConnectorListTable HasModelType()
        {
            if ((null == ((object)(((Core.ModelEntity)(this)).GetOwner()))))
            {
                return null;
            }
            return ((Core.ModelEntity)(this)).GetOwner().Section10();
        }
        internal Connector()
        {
        }
        /// <summary>
        /// Null options are ignored. SetOwner must run first, since HasModelType reads the owner,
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
    }
}
