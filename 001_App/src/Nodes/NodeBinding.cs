/*
 * Restricted model node for ExtendedEntity, kept in its owner's Section24 table.
 */
namespace Nodes
{
	using AnimationData;
	using Core;
	using Handlers;
	using Models;
	using ProtoBuf;
	using System;

	[ProtoContract]
	public sealed class NodeBinding : RestrictedNode
	{
		public override Type GetModelType()
		{
			return typeof(ExtendedEntity);
		}

		public ActorTable HasModelType()
		{
			ActorTable result;
			if (null == base.GetOwner())
			{
				result = null;
			}
			else
			{
				result = base.GetOwner().Section24();
			}
			return result;
		}

		internal NodeBinding() : base()
		{
		}

		internal override void AttachTo(ReportOptions o)
		{
			if (o != null)
			{
				((ModelEntity)this).SetOwner(o);
				// Once the owner is set, the node is registered in three places: its own table,
				// Section23 and Section1.
				this.HasModelType().SetHandle(this);
				o.Section23().SetHandle(this);
				o.Section1().SetHandle(this);
			}
		}
	}
}
