using System;

using Core;

namespace Sessions
{
	/// <summary>
	/// Message object
	/// </summary>
	/// <typeparam name="TAgent"></typeparam>
	public abstract class ItemWrapper<TAgent> : IResourceInfo where TAgent : IKeyedBase
	{
		#region Fields

		private TAgent owner;

		private NodeId location;

		#endregion

		#region Constructors

		/// <summary>
		/// Fixed constructor when deserializing from the wire
		/// </summary>
		internal ItemWrapper (TAgent owner, uint id) : base ()
		{
			// Owner and location are set once here; only subclasses can replace the location
			// later.
			this.SetOwner (owner);
			this.SetHandle (new NodeId (id));
		}

		#endregion

		#region Abstractions

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The type.</value>
		public new abstract Type GetType ();

		/// <summary>
		/// Gets the kind.
		/// </summary>
		/// <value>The kind.</value>
		public abstract Type GetKind ();

		/// <summary>
		/// Gets the size.
		/// </summary>
		/// <value>The size.</value>
		public abstract int GetSize ();

		#endregion

		#region API

		/// <summary>
		/// Gets the owner.
		/// </summary>
		/// <returns>The owner.</returns>
		public TAgent GetItem ()
		{
			return this.owner;
		}

		/// <summary>
		/// Gets the location.
		/// </summary>
		/// <returns>The location.</returns>
		public NodeId GetLocation ()
		{
			return this.location;
		}

		#endregion

		#region methods

		private void SetOwner (TAgent value)
		{
			this.owner = value;
		}

		protected void SetHandle (NodeId handle)
		{
			this.location = handle;
		}

		#endregion
	}
}
