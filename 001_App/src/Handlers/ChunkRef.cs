/*
 * Model node for the Exporter model type, kept in its owner's Section20 table and in Section1 once
 * attached to a ReportOptions.
 */
namespace Handlers
{
	using Core;
	using Models;
	using Nodes;
	using ProtoBuf;
	using Sessions;
	using System;

	[ProtoContract]
	public sealed class ChunkRef : RequirementNode
	{
		public override Type GetModelType()
		{
			return typeof(Exporter);
		}

		public ScoreTable HasModelType()
		{
			ScoreTable result;
			if (null == base.GetOwner())
			{
				result = null;
			}
			else
			{
				result = base.GetOwner().Section20();
			}
			return result;
		}

		internal ChunkRef() : base()
		{
		}

		internal override void AttachTo(ReportOptions o)
		{
			if (o != null)
			{
				((ModelEntity)this).SetOwner(o);
				// SetOwner has to run first, because HasModelType returns null while no owner is
				// set.
				this.HasModelType().SetHandle(this);
				o.Section1().SetHandle(this);
			}
		}
	}
}
