/*
 * Model node for the ProducerEffect model type, kept in its owner's Section21 table; it carries a
 * count and an asset name, each serialized as a protobuf member and as a JSON property under the
 * same number.
 */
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

		private int bxv;

		private string assetName;

		/// <summary>
		/// How many copies of this binding a path uses.
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "P209")]
		[ProtoMember(209)]
		public int BXV
		{
			get { return this.bxv; }
			internal set { this.bxv = value; }
		}

		/// <summary>
		/// Prefab name under the unit prefab path.
		/// </summary>
		[Behaviors.JsonMember(PropertyName = "P210")]
		[ProtoMember(210)]
		public string AssetName
		{
			get { return this.assetName; }
			internal set { this.assetName = value; }
		}

		internal LinkBinding() : base()
		{
		}

		internal override void AttachTo(ReportOptions o)
		{
			if (o != null)
			{
				((ModelEntity)this).SetOwner(o);
				// SetOwner must run before this, since HasModelType returns null until an owner is
				// set; the node is then registered in its own table and in Section1.
				this.HasModelType().SetHandle(this);
				o.Section1().SetHandle(this);
			}
		}
	}
}
