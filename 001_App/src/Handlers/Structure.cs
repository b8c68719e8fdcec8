/*
 * Holds a stored structure whose scalar members and uint id arrays come straight from storage, and
 * turns each id array into a read-only collection the first time it is read. Each collection
 * getter resolves its ids against one of the owner's tables, drops ids that are not found, and
 * caches the result under the inherited syncLock. The owner and the ids must therefore be in place
 * before the first read. AttachTo sets the owner and registers the structure in Section18 and
 * Section1, the same tables Neighbors and GetLinkedNodes search. AreNeighborsReady checks the
 * resolved neighbors against a context, and HasTag scans the resolved tags by display name.
 */
namespace Handlers
{
	[global::ProtoBuf.ProtoContractAttribute()]
	public sealed class Structure : global::Sessions.RequirementNode
	{
		private float weight;

		private uint flags;

		/// <summary>
		/// Each cached collection stays null until its getter first runs; after that it holds a
		/// read-only list that is never replaced.
		/// </summary>
		private global::System.Collections.Generic.ICollection<global::Sessions.RequirementNode> linkedNodes;

		private global::System.Collections.Generic.ICollection<Handlers.MappedEntry> sockets;

		private global::System.Collections.Generic.ICollection<Handlers.MappedEntry> pins;

		private float scale;

		private global::System.Collections.Generic.ICollection<global::Nodes.GroupRecord> materials;

		private global::System.Collections.Generic.ICollection<Handlers.Structure> neighbors;

		private global::System.Collections.Generic.ICollection<Handlers.LinkedNode> tags;

		private int index;

		private global::System.Collections.Generic.ICollection<Handlers.MappedEntry> attachments;

		/// <summary>
		/// These are the raw ids as stored, and each array is read only by its matching collection
		/// getter.
		/// </summary>
		private uint[] childIds;

		private uint[] socketIds;

		private uint[] pinIds;

		private uint[] materialIds;

		private uint[] neighborIds;

		private uint[] tagIds;

		private uint[] attachmentIds;

		public bool AreNeighborsReady( global::Core.ObjectContext o )
		{
			// A null context throws at once, before any neighbor is resolved; the exception
			// message comes from Messages2.TS().
			if ( (global::Core.ObjectContext)null == o )
			{
				throw new global::System.ArgumentNullException( global::Text2.Messages2.TS() );
			}
			// Reading Neighbors here resolves and caches the neighbor list if this is its first
			// use.
			using ( global::System.Collections.Generic.IEnumerator<Handlers.Structure> enumerator = this.Neighbors().GetEnumerator() )
			{
				while ( enumerator.MoveNext() )
				{
					Handlers.Structure current = enumerator.Current;
					// Each neighbor is looked up by key in the context's Segments table.
					global::Nodes.TimedRecord record = o.Segments().GetByKey( current );
					// A neighbor is not ready when it has no record or its record's offset is 0,
					// and the first such neighbor ends the scan with false. Example: neighbors A
					// and B, with A's record at offset 12 and B having none, give false.
					if ( (global::Sessions.MessageBase)null == (global::Sessions.MessageBase)record || 0L == record.GetOffset() )
					{
						return false;
					}
				}
			}
			// Reached only when every neighbor passed, so a structure with no neighbors, or with
			// null NeighborIds, counts as ready.
			return true;
		}

		public bool HasTag( string o )
		{
			// The matcher carries the wanted name into the predicate that is passed to a together
			// with the resolved tags.
			Handlers.Structure.NameMatcher matcher = new Handlers.Structure.NameMatcher();
			matcher.name = o;
			return global::Algorithms.Enumerables.a<Handlers.LinkedNode>( this.Tags3(), new global::System.Func<Handlers.LinkedNode, bool>( matcher.Matches ) );
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public override global::System.Type GetModelType()
		{
			return typeof( global::Nodes.TimedRecord );
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Models.FontTable HasModelType()
		{
			if ( null == base.GetOwner() )
			{
				return null;
			}
			return base.GetOwner().Section18();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<global::Sessions.RequirementNode> GetLinkedNodes()
		{
			if ( (global::System.Collections.Generic.ICollection<global::Sessions.RequirementNode>)null == this.linkedNodes )
			{
				// Every lazy collection in this class shares the entity's one lock, so building one
				// waits on any other being built. Reading a non-empty collection before an owner
				// is set throws, since GetOwner is dereferenced.
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<global::Sessions.RequirementNode>)null == this.linkedNodes )
					{
						// Child ids resolve against Section1, where MapRegion and Structure both
						// register on attach. Unmatched ids are dropped, so ChildIds {3, 8} with 8
						// unknown gives one node.
						int count = ( null == this.ChildIds ) ? 0 : this.ChildIds.Length;
						// This one collects into an ItemBuffer rather than a List, then wraps the
						// result read-only like the others.
						global::Algorithms.ItemBuffer<global::Sessions.RequirementNode> buffer = new global::Algorithms.ItemBuffer<global::Sessions.RequirementNode>( count );
						for ( int i = 0; i < count; i++ )
						{
							global::Sessions.RequirementNode node = base.GetOwner().Section1().Find( this.ChildIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)node )
							{
								buffer.Add( node );
							}
						}
						this.linkedNodes = new global::Algorithms.ReadOnlyList2<global::Sessions.RequirementNode>( buffer );
					}
				}
			}
			return this.linkedNodes;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<Handlers.MappedEntry> Sockets()
		{
			if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.sockets )
			{
				// Same double-checked pattern as GetLinkedNodes: once the list exists, the
				// unlocked read skips the lock entirely.
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.sockets )
					{
						// Sockets, Pins and Attachments all resolve against Section6, the table
						// MapRegion.Links also uses.
						int count = ( null == this.SocketIds ) ? 0 : this.SocketIds.Length;
						global::System.Collections.Generic.List<Handlers.MappedEntry> list = new global::System.Collections.Generic.List<Handlers.MappedEntry>( count );
						for ( int i = 0; i < count; i++ )
						{
							Handlers.MappedEntry entry = base.GetOwner().Section6().Find( this.SocketIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)entry )
							{
								list.Add( entry );
							}
						}
						// Once stored, the list is not rebuilt, so a later SocketIds assignment
						// leaves Sockets unchanged.
						this.sockets = new global::Algorithms.ReadOnlyList2<Handlers.MappedEntry>( list );
					}
				}
			}
			return this.sockets;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<Handlers.MappedEntry> Pins()
		{
			if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.pins )
			{
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.pins )
					{
						// A null PinIds gives an empty collection, not null, so callers can
						// enumerate it without a check.
						int count = ( null == this.PinIds ) ? 0 : this.PinIds.Length;
						global::System.Collections.Generic.List<Handlers.MappedEntry> list = new global::System.Collections.Generic.List<Handlers.MappedEntry>( count );
						for ( int i = 0; i < count; i++ )
						{
							Handlers.MappedEntry entry = base.GetOwner().Section6().Find( this.PinIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)entry )
							{
								list.Add( entry );
							}
						}
						this.pins = new global::Algorithms.ReadOnlyList2<Handlers.MappedEntry>( list );
					}
				}
			}
			return this.pins;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<global::Nodes.GroupRecord> Materials()
		{
			if ( (global::System.Collections.Generic.ICollection<global::Nodes.GroupRecord>)null == this.materials )
			{
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<global::Nodes.GroupRecord>)null == this.materials )
					{
						// Materials resolve against Section19 and keep only the ids whose
						// GroupRecord is found, in id order.
						int count = ( null == this.MaterialIds ) ? 0 : this.MaterialIds.Length;
						global::System.Collections.Generic.List<global::Nodes.GroupRecord> list = new global::System.Collections.Generic.List<global::Nodes.GroupRecord>( count );
						for ( int i = 0; i < count; i++ )
						{
							global::Nodes.GroupRecord group = base.GetOwner().Section19().Find( this.MaterialIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)group )
							{
								list.Add( group );
							}
						}
						this.materials = new global::Algorithms.ReadOnlyList2<global::Nodes.GroupRecord>( list );
					}
				}
			}
			return this.materials;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<Handlers.Structure> Neighbors()
		{
			if ( (global::System.Collections.Generic.ICollection<Handlers.Structure>)null == this.neighbors )
			{
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<Handlers.Structure>)null == this.neighbors )
					{
						// Neighbor ids resolve against Section18, the same table AttachTo
						// registers each structure with through HasModelType.
						int count = ( null == this.NeighborIds ) ? 0 : this.NeighborIds.Length;
						global::System.Collections.Generic.List<Handlers.Structure> list = new global::System.Collections.Generic.List<Handlers.Structure>( count );
						for ( int i = 0; i < count; i++ )
						{
							Handlers.Structure neighbor = base.GetOwner().Section18().Find( this.NeighborIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)neighbor )
							{
								list.Add( neighbor );
							}
						}
						this.neighbors = new global::Algorithms.ReadOnlyList2<Handlers.Structure>( list );
					}
				}
			}
			return this.neighbors;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<Handlers.LinkedNode> Tags3()
		{
			if ( (global::System.Collections.Generic.ICollection<Handlers.LinkedNode>)null == this.tags )
			{
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<Handlers.LinkedNode>)null == this.tags )
					{
						// Tags resolve against Section5; HasTag reads this list, so the first
						// HasTag call pays for resolving it.
						int count = ( null == this.TagIds ) ? 0 : this.TagIds.Length;
						global::System.Collections.Generic.List<Handlers.LinkedNode> list = new global::System.Collections.Generic.List<Handlers.LinkedNode>( count );
						for ( int i = 0; i < count; i++ )
						{
							Handlers.LinkedNode tag = base.GetOwner().Section5().Find( this.TagIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)tag )
							{
								list.Add( tag );
							}
						}
						this.tags = new global::Algorithms.ReadOnlyList2<Handlers.LinkedNode>( list );
					}
				}
			}
			return this.tags;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<Handlers.MappedEntry> Attachments()
		{
			if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.attachments )
			{
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.attachments )
					{
						// Uses the same Section6 lookup and the same drop rule as Sockets and
						// Pins.
						int count = ( null == this.AttachmentIds ) ? 0 : this.AttachmentIds.Length;
						global::System.Collections.Generic.List<Handlers.MappedEntry> list = new global::System.Collections.Generic.List<Handlers.MappedEntry>( count );
						for ( int i = 0; i < count; i++ )
						{
							Handlers.MappedEntry entry = base.GetOwner().Section6().Find( this.AttachmentIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)entry )
							{
								list.Add( entry );
							}
						}
						this.attachments = new global::Algorithms.ReadOnlyList2<Handlers.MappedEntry>( list );
					}
				}
			}
			return this.attachments;
		}

		/// <summary>
		/// The member numbers and JSON names fix the stored layout. protobuf-net omits a value
		/// equal to its DefaultValue, so a stored 0 reads back as the field's initial 0.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(103)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P103")]
		[global::System.ComponentModel.DefaultValueAttribute(0f)]
		public float Weight
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.weight;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.weight = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(104)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P104")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		public uint Flags
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.flags;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.flags = value;
			}
		}


		/// <summary>
		/// The id arrays have no DefaultValue. Their private getters mean only the matching
		/// collection getter reads them, and their internal setters let loading code in this
		/// assembly assign them.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(105)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P105")]
		internal uint[] ChildIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.childIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.childIds = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(106)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P106")]
		internal uint[] SocketIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.socketIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.socketIds = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(107)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P107")]
		internal uint[] PinIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.pinIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.pinIds = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(108)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P108")]
		[global::System.ComponentModel.DefaultValueAttribute(0f)]
		public float Scale
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.scale;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.scale = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(123)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P123")]
		internal uint[] MaterialIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.materialIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.materialIds = value;
			}
		}


		/// <summary>
		/// The backing field starts as false, matching DefaultValue(false), so leaving that value
		/// out when writing loses nothing on reading.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(131)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P131")]
		[global::System.ComponentModel.DefaultValueAttribute(false)]
		public global::System.Nullable<bool> IsHidden
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.isVisible;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.isVisible = value;
			}
		}


		/// <summary>
		/// Pairs the same way: the initial value false matches DefaultValue(false).
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(162)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P162")]
		[global::System.ComponentModel.DefaultValueAttribute(false)]
		public global::System.Nullable<bool> IsLocked
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.isLocked;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.isLocked = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(163)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P163")]
		internal uint[] NeighborIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.neighborIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.neighborIds = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(170)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P170")]
		internal uint[] TagIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.tagIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.tagIds = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(193)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P193")]
		[global::System.ComponentModel.DefaultValueAttribute("")]
		public string Title
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.title;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.title = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(197)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P197")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		public int Index
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.index;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.index = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(198)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P198")]
		internal uint[] AttachmentIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.attachmentIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.attachmentIds = value;
			}
		}

		internal Structure()
		{
		}

		/// <summary>
		/// A null owner is ignored. The owner is set first because HasModelType reads it and
		/// returns null without one. The structure is then registered in Section18, which Neighbors
		/// searches, and in Section1, which GetLinkedNodes searches.
		/// </summary>
		internal override void AttachTo( global::Core.ReportOptions o )
		{
			if ( (global::Core.ReportOptions)null != o )
			{
				base.SetOwner( o );
				this.HasModelType().SetHandle( this );
				o.Section1().SetHandle( this );
			}
		}

		private global::System.Nullable<bool> isVisible = new global::System.Nullable<bool>( false );

		private global::System.Nullable<bool> isLocked = new global::System.Nullable<bool>( false );

		private string title = global::Text2.Messages2.ct();

		/// <summary>
		/// Carries HasTag's name into the predicate.
		/// </summary>
		private sealed class NameMatcher
		{
			public bool Matches( Handlers.LinkedNode o )
			{
				// string.Equals compares ordinally and is case-sensitive, so "Roof" does not match
				// "roof". A tag whose DisplayName is null throws NullReferenceException, and a
				// null wanted name never matches.
				return o.DisplayName.Equals( this.name );
			}

			public string name;
		}
	}
}
