/*
 * Links a context record to a MapRegion and a timestamp. Attach resolves the region from Depth in
 * the store's Section16 and sets the parent context and the entity. It then registers the
 * placement in the context's Queues() list, the same list MapRegion.Load reads, and in its
 * Indexes. SetValue changes the timestamp and raises a change once the placement is attached.
 */
namespace Nodes
{
	[global::ProtoBuf.ProtoContractAttribute()]
	public sealed class Placement : global::Handlers.QuantifiedNode
	{
		private global::Handlers.MapRegion region;

		private long timestamp;

		private global::Core.IRequestHandler world;

		private global::Core.ConfigFlag scene;

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Core.IRequestHandler GetParent()
		{
			return this.world;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetWorld( global::Core.IRequestHandler o )
		{
			this.world = o;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Core.ConfigFlag GetKind()
		{
			return this.scene;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal void SetScene( global::Core.ConfigFlag o )
		{
			this.scene = o;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Handlers.MapRegion GetNode()
		{
			// The region is taken from the entity on first read and kept; while the entity is
			// null, it is read again on each call.
			if ( (global::Core.ModelEntity)null == (global::Core.ModelEntity)this.region )
			{
				this.region = (global::Handlers.MapRegion)(object)this.entity;
			}
			return this.region;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Models.NkListDescriptor21 GetContainer()
		{
			// Stays null until Attach has set a parent context.
			if ( null == ((global::Sessions.MessageBase)this).GetParent() )
			{
				return null;
			}
			return ((global::Sessions.MessageBase)this).GetParent().Queues();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal override global::System.Type[] GetBindingTypes()
		{
			// Callers receive the shared static array itself, which lists the base type and this
			// type.
			return global::Nodes.Placement.bindingTypes;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal override global::Core.ObjectContext.LoadState GetBinding()
		{
			return global::Core.ObjectContext.LoadState.Stale;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public long GetValue()
		{
			return this.Timestamp;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetValue( long o )
		{
			// The value is stored before the change is raised, so anything raised next sees the
			// new timestamp; without a parent, only the value changes.
			this.Timestamp = o;
			if ( (global::Core.ObjectContext)null != ((global::Sessions.MessageBase)this).GetParent() )
			{
				((global::Sessions.MessageBase)this).GetParent().RaiseChanges( global::Core.ObjectContext.ChangeKind.Attached, this.GetBindingTypes(), (global::Handlers.QuantifiedNode)this, global::Core.Keycode.kx, o );
			}
		}

		internal Placement()
		{
		}

		[global::ProtoBuf.ProtoMemberAttribute(160)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P160")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		internal long Timestamp
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.timestamp;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.timestamp = value;
			}
		}

		internal override void Attach( global::Core.ObjectContext o )
		{
			if ( (global::Core.ObjectContext)null != o )
			{
				global::Handlers.MapRegion region = null;
				// Depth 0 means no region: the lookup is skipped and the placement attaches
				// without an entity. A nonzero Depth whose region is missing returns before
				// anything is set or registered.
				if ( 0u < ((global::Sessions.MessageBase)this).Depth )
				{
					region = o.Store.Section16().Find( ((global::Sessions.MessageBase)this).Depth );
					if ( (global::Core.ModelEntity)null == (global::Core.ModelEntity)region )
					{
						return;
					}
				}
				((global::Sessions.MessageBase)this).SetParent( o );
				// The entity is set only for a nonzero Depth, reusing the region found above.
				if ( 0u < ((global::Sessions.MessageBase)this).Depth && (global::Core.ObjectContext)null != o )
				{
					base.SetEntity( (global::Core.ModelEntity)region );
				}
				// GetContainer reads the parent set above, so this registration has to come after
				// SetParent.
				this.GetContainer().Register( this );
				o.Indexes().Register( (global::Handlers.QuantifiedNode)this );
			}
		}

		private static global::System.Type[] bindingTypes = new global::System.Type[]
		{
			typeof( global::Handlers.QuantifiedNode ),
			typeof( global::Nodes.Placement )
		};
	}
}
