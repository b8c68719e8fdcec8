using System;
using System.Text;

using App.Core;
using Behaviors;
using Core;

namespace Sessions
{
	/// <summary>
	/// Base message protocol
	/// </summary>
	[ProtoBuf.ProtoContract ()]
	[ProtoBuf.ProtoInclude (10000, typeof(Handlers.QuantifiedNode))]
	public abstract class MessageBase : IEquatable<MessageBase>, ICloneable, Entity
	{
		#region fields

		/// <summary>
		/// The entity.
		/// </summary>
		protected ModelEntity entity;
		#endregion

		#region abstraction

		/// <summary>
		/// MessageBase equality is Index plus the same parent instance, and ProtoInclude tag 10000
		/// makes QuantifiedNode its subtype on the wire.
		/// </summary>
		internal abstract void Attach (ObjectContext context);

		/// <summary>
		/// Gets the encodes to.
		/// </summary>
		/// <returns>The encodes to.</returns>
		internal abstract Type[] GetBindingTypes ();

		/// <summary>
		/// The binding.
		/// </summary>
		internal abstract ObjectContext.LoadState GetBinding ();

		#endregion

		#region API

		/// <summary>
		/// Gets the valid for.
		/// </summary>
		/// <returns>The valid for.</returns>
		public ObjectContext GetParent ()
		{
			return parent;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize with specified agent.
		/// </summary>
		/// <param name="context">Context.</param>
		protected internal void SetParent (ObjectContext context)
		{
			parent = context;
		}

		/// <summary>
		/// Gets the target.
		/// </summary>
		/// <returns>The target.</returns>
		public ObjectContext.LinkFlag GetKind ()
		{
			return kind;
		}

		/// <summary>
		/// Sets the kind.
		/// </summary>
		/// <param name="flag">Flag.</param>
		public void SetKind (ObjectContext.LinkFlag flag)
		{
			this.kind = flag;
		}

		/// <summary>
		/// Sets the entity.
		/// </summary>
		internal void SetEntity (ModelEntity value)
		{
			this.entity = value;
		}

		/// <summary>
		/// The index.
		/// </summary>
		private uint index;

		/// <summary>
		/// The depth.
		/// </summary>
		private uint depth;

		/// <summary>
		/// The parent.
		/// </summary>
		private ObjectContext parent;

		/// <summary>
		/// The kind.
		/// </summary>
		private ObjectContext.LinkFlag kind;

		#endregion

		#region Properties

		/// <summary>
		/// The depth.
		/// </summary>
		[ProtoBuf.ProtoMember (181)]
		[JsonMember (PropertyName = "d", Required = RequiredMode.Always)]
		public uint Depth
		{
			get { 
				return depth;
			}
			internal set{ depth = value; }
		}

		/// <summary>
		/// The index.
		/// </summary>
		[ProtoBuf.ProtoMember (182)]
		[JsonMember (PropertyName = "i")]
		public uint Index
		{
			get { 
				return index;
			}
			internal set{ index = value; }
		}

		#endregion

		#region Overrides

		public static bool operator ==(MessageBase o, MessageBase p)
		{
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

		public static bool operator !=(MessageBase o, MessageBase p)
		{
			return !(o == p);
		}

		public override bool Equals(object o)
		{
			var other = o as MessageBase;
			if (null == (object)other)
			{
				return false;
			}
			// Delegates to the typed overload so both paths share one rule.
			return this.Equals(other);
		}

		public bool Equals(MessageBase other)
		{
			if (null != (object)other)
			{
				// Messages with the same index under different parent objects are not equal;
				// parents are compared by reference.
				if (this.Index.Equals(other.Index)) {
					return object.ReferenceEquals (this.GetParent (), other.GetParent ());
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			var hash = 0;
			// With hash starting at 0, this step is just the index hash. Index 3 with a null
			// parent gives 3, then 3 × 397 = 1191.
			hash = (hash * 397) ^ this.Index.GetHashCode ();
			// A null parent adds 0. Equal messages share the same parent reference, so their
			// hashes match.
			hash = (hash * 397) ^ (null != this.GetParent () ? this.GetParent ().GetHashCode () : 0);
			return hash;
		}

		public override string ToString()
		{
			// Index 4 of class Foo at depth 2 gives "4.Foo At 2".
			return string.Format(@"{0}.{1} At {2}", this.Index, this.GetType().Name, this.Depth);
		}

		#endregion

		#region Diagnostics

		/// <summary>
		/// Describes the message with its member values.
		/// </summary>
		/// <returns></returns>
		public string Describe ()
		{
			var builder = new StringBuilder(this.ToString());

			// Appends every member and its value after the ToString text.
			var values = TypeExtensions.ToDictionary (this);
			foreach (var pair in values)
			{
				builder.AppendFormat (" [{0}:{1}]", pair.Key, pair.Value);
			}

			return builder.ToString ();
		}

		#endregion

		#region ICloneable

		/// <summary>
		/// Return a duplicate of this message.
		/// </summary>
		/// <returns>Duplicate.</returns>
		public object Clone ()
		{
			// Shallow copy: the clone shares entity and parent with the original and, having the
			// same index, equals it.
			return base.MemberwiseClone ();
		}

		#endregion
	}
}
