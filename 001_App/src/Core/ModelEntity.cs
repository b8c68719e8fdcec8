using System;

using Behaviors;

namespace Core
{
	/// <summary>
	/// Identity is the Id alone, but ordering is by Score. Two entities can compare as 0 without
	/// being equal. Protobuf tags 181–183 and 191 and the short JSON names fix the stored format.
	/// </summary>
	public abstract class ModelEntity : IEquatable<ModelEntity>, IComparable
	{
		#region fields

		/// <summary>
		/// The category.
		/// </summary>
		private ShortcutKey category;

		/// <summary>
		/// The sync lock.
		/// </summary>
		protected readonly object syncLock = new object ();

		/// <summary>
		/// The owner.
		/// </summary>
		private ReportOptions owner;

		/// <summary>
		/// The id.
		/// </summary>
		private uint id;

		/// <summary>
		/// The name.
		/// </summary>
		private string name;

		/// <summary>
		/// The score.
		/// </summary>
		private int score;

		#endregion

		#region Abstractions

		internal abstract void AttachTo (ReportOptions options);

		public abstract Type GetModelType ();

		#endregion

		#region API

		/// <summary>
		/// Whether a model type is set.
		/// </summary>
		public bool HasModelType ()
		{
			return null != GetModelType ();
		}

		/// <summary>
		/// Gets the owner.
		/// </summary>
		public ReportOptions GetOwner ()
		{
			return owner;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize with specified agent.
		/// </summary>
		/// <param name="options">Owner.</param>
		protected internal void SetOwner (ReportOptions options)
		{
			owner = options;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The id.
		/// </summary>
		[JsonMember (PropertyName = "i", Required = RequiredMode.Always)]
		[ProtoBuf.ProtoMember (181)]
		public uint Id
		{
			get { 
				return id;
			}
			internal set{ id = value; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[JsonMember (PropertyName = "n")]
		[ProtoBuf.ProtoMember (182)]
		public string Name
		{
			get { 
				return name;
			}
			internal set{ name = value; }
		}

		/// <summary>
		/// The score.
		/// </summary>
		[JsonMember (PropertyName = "s")]
		[ProtoBuf.ProtoMember (183)]
		public int Score
		{
			get { 
				return score;
			}
			internal set{ score = value; }
		}

		/// <summary>
		/// Gets or sets the category.
		/// </summary>
		/// <value>The category.</value>
		[JsonMember (PropertyName = "f")]
		[ProtoBuf.ProtoMember (191)]
		public ShortcutKey Category
		{
			get { 
				return category;
			}
			internal set{ category = value; }
		}

		#endregion

		#region Overrides

		public static bool operator ==(ModelEntity o, ModelEntity p)
		{
			// The object casts stop these checks from calling this operator again.
			if (null == (object)o && null == (object)p)
			{
				return true;
			}
			if (null == (object)o || null == (object)p)
			{
				return false;
			}

			return o.Equals(p);
		}

		public static bool operator !=(ModelEntity o, ModelEntity p)
		{
			return !(o == p);
		}
		public override bool Equals(object o)
		{
			var other = o as ModelEntity;
			if (null == other)
			{
				return false;
			}
			// Only Id is compared, not the type. Two subclasses with the same Id are equal.
			return this.Id.Equals(other.Id);
		}

		public bool Equals(ModelEntity other)
		{
			if (null == other)
			{
				return false;
			}
			return this.Id.Equals(other.Id);
		}

		public override int GetHashCode()
		{
			// Hashes the Id alone, in line with Equals.
			return this.Id.GetHashCode();
		}

		#endregion

		#region Comparator

		public int CompareTo(object o)
		{
			var other = o as ModelEntity;
			if (null != other)
			{
				return this.Score.CompareTo(other.Score);
			}
			// Anything that is not a ModelEntity, null included, sorts as equal.
			return 0;
		}

		public override string ToString()
		{
			// Id 7 on a class Foo gives "7.Foo".
			return string.Format(@"{0}.{1}", this.Id, this.GetType().Name);
		}

		#endregion
	}
}
