/*
 * Gives a stored map region two lazily built caches: a bounding box and a list of linked entries.
 * The box comes from the points that Label yields through ParsePath and BuildPath, and Contains3
 * tests integer coordinates against it. The link list turns LinkIds into entries found in the
 * owner's Section6 table. Each cache is built once under a lock and never rebuilt. AttachTo must
 * run before Links or Source can reach the owner's tables, and the static Load and LoadExcept
 * relate regions to the placements a context holds.
 */
namespace Handlers
{
	[global::ProtoBuf.ProtoContractAttribute()]
	public sealed class MapRegion : global::Sessions.RequirementNode
	{
		/// <summary>
		/// Stays null until the first HasModelType call fills it through ComputeExtent; nothing
		/// resets it, so a later Label change does not move the box.
		/// </summary>
		private global::Handlers.MapRegion.Extent extent;

		private int tier;

		private int rank;

		private int phase;

		private int variant;

		private global::System.Collections.Generic.ICollection<global::Handlers.MappedEntry> links;

		private uint[] linkIds;

		private readonly object extentLock = new object();

		private string label = global::Text2.Messages2.ct();

		[global::System.Runtime.CompilerServices.SpecialName]
		public Handlers.MapRegion.Extent HasModelType()
		{
			// The unlocked check lets every call after the first return the cached box without
			// taking extentLock; the second check inside the lock stops two threads that both saw
			// null from computing it twice.
			if ( (Handlers.MapRegion.Extent)null == (Handlers.MapRegion.Extent)this.extent )
			{
				lock ( extentLock )
				{
					if ( (Handlers.MapRegion.Extent)null == (Handlers.MapRegion.Extent)this.extent )
					{
						this.ComputeExtent();
					}
				}
			}
			return this.extent;
		}

		private void ComputeExtent()
		{
			// The extent covers only the points that ParsePath and BuildPath produce from the
			// Label text.
			global::System.Collections.Generic.ICollection<global::Common2.ClientConfig> points = global::Nodes.PathBuilder.BuildPath( global::App.Core.SvgPathParser.ParsePath( this.Label ) );
			// Each minimum starts at float.MaxValue and each maximum at float.MinValue, so the
			// first point sets all four; with no points the box keeps each minimum above its
			// maximum.
			float minX = float.MaxValue;
			float maxX = float.MinValue;
			float minY = float.MaxValue;
			float maxY = float.MinValue;
			// A() values bound X and B() values bound Y. Example: points (2,5), (7,1) and (4,9)
			// give MinX 2, MaxX 7, MinY 1, MaxY 9.
			foreach ( global::Common2.ClientConfig current in points )
			{
				if ( current.A() < minX )
				{
					minX = current.A();
				}
				if ( current.A() > maxX )
				{
					maxX = current.A();
				}
				if ( current.B() < minY )
				{
					minY = current.B();
				}
				if ( current.B() > maxY )
				{
					maxY = current.B();
				}
			}
			this.extent = new Handlers.MapRegion.Extent( minX, minY, maxX, maxY );
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public override global::System.Type GetModelType()
		{
			return typeof( global::Nodes.Placement );
		}

		/// <summary>
		/// Each bound is cast to int, which truncates toward zero, so bounds from 1.7 to 5.9 accept
		/// o from 1 through 5, with both ends inclusive; the first call also computes the extent.
		/// </summary>
		public bool Contains3( int o, int p )
		{
			Handlers.MapRegion.Extent bounds = this.HasModelType();
			return o >= (int)bounds.MinX() && o <= (int)bounds.MaxX() && p >= (int)bounds.MinY() && p <= (int)bounds.MaxY();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Models.CameraTable Source()
		{
			if ( null == base.GetOwner() )
			{
				return null;
			}
			return base.GetOwner().Section16();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Collections.Generic.ICollection<Handlers.MappedEntry> Links()
		{
			if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.links )
			{
				lock ( this.syncLock )
				{
					if ( (global::System.Collections.Generic.ICollection<Handlers.MappedEntry>)null == this.links )
					{
						// A null LinkIds gives an empty list rather than null. Ids that Find does
						// not resolve are dropped, so LinkIds {4, 9, 12} with 9 missing yields two
						// entries in id order.
						int count = ( null == this.LinkIds ) ? 0 : this.LinkIds.Length;
						global::System.Collections.Generic.List<Handlers.MappedEntry> list = new global::System.Collections.Generic.List<Handlers.MappedEntry>( count );
						for ( int i = 0; i < count; i++ )
						{
							Handlers.MappedEntry entry = base.GetOwner().Section6().Find( this.LinkIds[i] );
							if ( (global::Core.ModelEntity)null != (global::Core.ModelEntity)entry )
							{
								list.Add( entry );
							}
						}
						// Wrapped read-only and cached; assigning LinkIds afterwards does not
						// rebuild it.
						this.links = new global::Algorithms.ReadOnlyList2<Handlers.MappedEntry>( list );
					}
				}
			}
			return this.links;
		}

		public static global::System.Collections.Generic.IEnumerable<Handlers.MapRegion> Load( global::Core.ObjectContext o )
		{
			global::Models.NkListDescriptor21 placements = o.Queues();
			// The selector delegate is created on first use and kept in a static field, so later
			// calls reuse it.
			if ( null == Handlers.MapRegion.regionSelector )
			{
				Handlers.MapRegion.regionSelector = new global::System.Func<global::Nodes.Placement, Handlers.MapRegion>( Handlers.MapRegion.ToRegion );
			}
			// Queues() is passed on as a sequence of Placement, together with the selector that
			// maps a placement to its region through GetNode.
			return global::Algorithms.Enumerables.c<global::Nodes.Placement, Handlers.MapRegion>( (global::System.Collections.Generic.IEnumerable<global::Nodes.Placement>)placements, Handlers.MapRegion.regionSelector );
		}

		private static Handlers.MapRegion ToRegion( global::Nodes.Placement o )
		{
			// Returns the placement's region, which Placement.Attach sets as its entity only when
			// its Depth is nonzero.
			return o.GetNode();
		}

		public static global::System.Collections.Generic.IEnumerable<Handlers.MapRegion> LoadExcept( global::Core.ObjectContext o )
		{
			// The filter holds a buffer of the regions Load returns for this context. Accepts
			// rejects any region found in it, and it is handed to H along with the store's
			// Section16 items.
			Handlers.MapRegion.ExclusionFilter filter = new Handlers.MapRegion.ExclusionFilter();
			filter.exclusions = new global::Algorithms.ItemBuffer<Handlers.MapRegion>( Handlers.MapRegion.Load( o ) );
			return global::Algorithms.Enumerables.H<Handlers.MapRegion>( o.Store.Section16().GetItem(), new global::System.Func<Handlers.MapRegion, bool>( filter.Accepts ) );
		}

		internal override void AttachTo( global::Core.ReportOptions o )
		{
			// A null owner is ignored and leaves the region unattached.
			if ( (global::Core.ReportOptions)null != o )
			{
				// The owner has to be set first, because Source reads it and returns null without
				// it, which would make the SetHandle call throw.
				base.SetOwner( o );
				this.Source().SetHandle( this );
				// Also registers in Section1, the table Structure.GetLinkedNodes searches for
				// child ids.
				o.Section1().SetHandle( this );
			}
		}


		/// <summary>
		/// The member numbers and the JSON names P21 to P24 fix the stored layout, so changing them
		/// breaks existing data; protobuf-net does not write a value equal to its DefaultValue of
		/// 0.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(21)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P21")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		public int Tier
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.tier;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.tier = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(22)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P22")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		public int Rank
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.rank;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.rank = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(23)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P23")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		public int Phase
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.phase;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.phase = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(24)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P24")]
		[global::System.ComponentModel.DefaultValueAttribute(0)]
		public int Variant
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.variant;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.variant = value;
			}
		}


		[global::ProtoBuf.ProtoMemberAttribute(145)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P145")]
		[global::System.ComponentModel.DefaultValueAttribute("")]
		public string Label
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			get
			{
				return this.label;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			internal set
			{
				this.label = value;
			}
		}


		/// <summary>
		/// Only this class reads the ids, inside Links; the internal setter lets other code in the
		/// assembly assign them.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(159)]
		[global::Behaviors.JsonMemberAttribute( PropertyName="P159")]
		internal uint[] LinkIds
		{
			[global::System.Runtime.CompilerServices.SpecialName]
			private get
			{
				return this.linkIds;
			}
			[global::System.Runtime.CompilerServices.SpecialName]
			set
			{
				this.linkIds = value;
			}
		}

		internal MapRegion()
		{
		}

		private static global::System.Func<global::Nodes.Placement, Handlers.MapRegion> regionSelector;


		public class Extent
		{
			/// <summary>
			/// The arguments run minX, minY, maxX, maxY, the order in which ComputeExtent passes
			/// them; the private setters leave the box fixed after construction.
			/// </summary>
			internal Extent( float o, float p, float q, float r )
			{
				this.SetMinX( o );
				this.SetMinY( p );
				this.SetMaxX( q );
				this.SetMaxY( r );
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public float MinX()
			{
				return this.minX;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			private void SetMinX( float o )
			{
				this.minX = o;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public float MinY()
			{
				return this.minY;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			private void SetMinY( float o )
			{
				this.minY = o;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public float MaxX()
			{
				return this.maxX;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			private void SetMaxX( float o )
			{
				this.maxX = o;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public float MaxY()
			{
				return this.maxY;
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			private void SetMaxY( float o )
			{
				this.maxY = o;
			}

			private float minX;

			private float minY;

			private float maxX;

			private float maxY;
		}

		/// <summary>
		/// Carries LoadExcept's exclusion buffer into its predicate; exclusions must be assigned
		/// before Accepts runs.
		/// </summary>
		private sealed class ExclusionFilter
		{
			public bool Accepts( Handlers.MapRegion o )
			{
				// Returns true for regions not found in the buffer; how regions are compared is
				// left to ItemBuffer.Contains.
				return !this.exclusions.Contains( o );
			}

			public global::Algorithms.ItemBuffer<Handlers.MapRegion> exclusions;
		}
	}
}
