namespace Models
{
	using Core;
	using Nodes;
	using ProtoBuf;
	using Sessions;
	using System;

	[ProtoContract]
	public sealed class LinkBinding : RequirementNode
	{
		public override Type GetModelType()
		{
			return typeof(ProducerEffect);
		}

		public SceneTable HasModelType()
		{
			SceneTable result;
			if (null == base.GetOwner())
			{
				result = null;
			}
			else
			{
				result = base.GetOwner().Section21();
			}
			return result;
		}

		internal LinkBinding() : base()
		{
		}

		/// <summary>
		/// The owner is set first because HasModelType reads it. A null o is ignored.
		/// </summary>
		internal override void AttachTo(ReportOptions o)
		{
			if (o != null)
			{
				((ModelEntity)this).SetOwner(o);
				this.HasModelType().SetHandle(this);
				o.Section1().SetHandle(this);
			}
		}
	}
}
