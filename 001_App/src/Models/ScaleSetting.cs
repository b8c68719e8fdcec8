/*
 * Model node for the Importer model type, kept in its owner's Section9 table, holding one scale
 * factor that defaults to 1.
 */
namespace Models
{
	using Behaviors;
	using Core;
	using Nodes;
	using ProtoBuf;
	using Sessions;
	using System;
	using System.ComponentModel;

	[ProtoContract]
	public sealed class ScaleSetting : RequirementNode
	{
		/// <summary>
		/// The initializer matches the DefaultValue of 1 on Scale, so an object whose scale was
		/// left out when serialized still reads back as 1.
		/// </summary>
		private float scale = 1f;

		[DefaultValue(1f), JsonMember(PropertyName="P18"), ProtoMember(18)]
		public float Scale
		{
			get
			{
				return this.scale;
			}
			internal set
			{
				this.scale = value;
			}
		}

		public override Type GetModelType()
		{
			return typeof(Importer);
		}

		public ShapeTable HasModelType()
		{
			ShapeTable result;
			if (null == base.GetOwner())
			{
				result = null;
			}
			else
			{
				result = base.GetOwner().Section9();
			}
			return result;
		}

		internal ScaleSetting() : base()
		{
		}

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
