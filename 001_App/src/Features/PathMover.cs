/*
 * PathMover wraps one curve follower that moves a shared PathState along its polyline and, once
 * progress passes the end, asks a supplied function to extend the route from its last two cells.
 * PlacementWatcher creates a PathManager through a factory in GetSettings and asks for producers
 * with a BatchDispatchRequest. Once producers have loaded, style, type and refresh messages lead
 * to Rebuild. Rebuild schedules path movement and reminder ticks when the producer's requirement
 * is met and the paths are inactive. Once active paths stop meeting it, Rebuild stops the ticks,
 * disposes the paths and unregisters for good. Hints are view attach requests on matching map
 * items, repeated by OnTick after each reminder interval.
 */
using Algorithms;
using AnimationData;
using App.Actions;
using App.Core;
using App.Threading;
using App.Views;
using Archive;
using Commands;
using Common2;
using Configuration;
using Core;
using Game2;
using Handlers;
using Logging;
using Models;
using Nodes;
using Sessions;
using Text2;
using TutorialSteps;

using Views;

using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;

namespace Features {
	/// ====================================================================================================================
	/// <summary>	Moves an animated view along a grid path. </summary>
	/// ====================================================================================================================
	public class PathMover {
		#region Fields

		/// <summary>
		/// Null until Begin and again after Release; Advance dereferences it, so Begin must run
		/// after a Release before the next Advance.
		/// </summary>
		private ICurveFollower								current;
		private PathManager.PathState						path;
		/// <summary>
		/// Only the Primary entry is ever added, so Begin always falls back to that follower.
		/// </summary>
		private Dictionary<FollowerKind, ICurveFollower>	followers = new Dictionary<FollowerKind, ICurveFollower>();

		#endregion // Fields

		#region Properties

		public PathManager.PathState	GetPath() { return path; }
		private void					SetPath( PathManager.PathState o ) { path = o; }

		#endregion // Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PathMover" /> class.
		/// </summary>
		/// <param name="o">The path state.</param>
		/// <param name="p">Extends a finished route.</param>
		public PathMover( PathManager.PathState o, Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath> p ) {
			SetPath( o );
			// The follower holds the same PathState object that PathManager uses as its dictionary
			// key, so each step's writes to progress, curve and route are visible there.
			followers.Add( FollowerKind.Primary, new CurveFollower( FollowerKind.Primary, o, p ) );
			// Started here so that the mover can be advanced right after construction.
			Begin();
		}

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Reuses the current follower if one is set; otherwise it selects the Primary one.
		/// </summary>
		public void Begin() {
			if ( null == current ) {
				current = followers[FollowerKind.Primary];
			}
			current.Begin();
		}

		/// <summary>
		/// Unlike Release, Stop keeps the follower, so a later Begin resumes the same one.
		/// </summary>
		public void Stop() {
			if ( null != current ) {
				current.Finish();
			}
		}

		public void Release() {
			if ( null != current ) {
				current.Finish();
				current = null;
			}
		}

		/// <summary>
		/// The result of Step is dropped here.
		/// </summary>
		public void Advance( float o ) {
			current.Step( o );
		}

		#endregion // Methods

		#region Types

		private class CurveFollower : ICurveFollower {
			private PathManager.PathState		state;
			private Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath>	extend;
			private float						speed;
			private FollowerKind				kind;

			public CurveFollower( FollowerKind o, PathManager.PathState p, Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath> q ) {
				state = p;
				extend = q;
				// Random.value lies in 0..1, so speed ranges from 0.56 × 1.1 = 0.616 up to 0.56 ×
				// 1.6 = 0.896.
				speed = 0.56f * ( 1.1f + 0.5f * Random.value );
			}

			public void Begin() {
			}

			public bool Step( float o ) {
				// Progress is a fraction of the whole curve. Example: speed 0.8, length 2 and an
				// elapsed value of 0.5 add 0.5 × 0.4 = 0.2.
				state.progress = state.progress + o * ( speed / state.curve.TotalLength() );

				// On overshoot, the route is extended from its last cell and the one before it, so
				// it needs at least two points; the overshoot beyond 1 is dropped and progress
				// restarts at 0 on the new curve.
				if ( state.progress > 1f ) {
					var cells = state.route.GetPoints();
					var next = extend( state.route, cells[cells.Length - 1], cells[cells.Length - 2] );

					var positions = new ClientConfig[next.GetPoints().Length];
					for ( int i = 0; i < positions.Length; i++ ) {
						var cell = next.GetPoints()[i];
						// Each cell's X and Y become the first and third coordinates with 0
						// between them, the same mapping PathManager uses when it builds curves.
						positions[i] = new ClientConfig( cell.X(), 0f, cell.Y() );
					}

					state.curve = new Polyline( positions );
					state.route = next;
					state.progress = 0f;
				}

				// The fixed offset (-0.5, 0, 0.5) is added to the curve point before it is handed
				// to the view.
				state.view.A( ClientConfig.Add( state.curve.PointAt( state.progress ), new ClientConfig( -0.5f, 0f, 0.5f ) ) );

				ClientConfig tangent = state.curve.TangentAt( state.progress );
				// tangent.A() decides first; tangent.B() is checked only when A() is exactly zero,
				// and both at zero yield 0.7853982, so only the values 0 and 0.7853982 are ever
				// set.
				if ( tangent.A() < 0f ) {
					state.view.A( 0f );
				}
				else if ( tangent.A() > 0f ) {
					state.view.A( 0.7853982f );
				}
				else if ( tangent.B() < 0f ) {
					state.view.A( 0f );
				}
				else {
					state.view.A( 0.7853982f );
				}

				return true;
			}

			public void Finish() {
			}

			public FollowerKind GetKind() { return kind; }
			private void SetKind( FollowerKind o ) { kind = o; }
		}

		private enum FollowerKind {
			Primary = 0,
			Secondary = 1,
		}

		private interface ICurveFollower {
			FollowerKind GetKind();
			void Begin();
			bool Step( float o );
			void Finish();
		}

		#endregion // Types
	}

	public sealed class PlacementWatcher : ViewMediator<PlacementWatcher> {
		#region Fields

		private readonly Func<ISession, PathManager>	factory;

		private readonly List<RequirementNode>			requirements	= new List<RequirementNode>();
		/// <summary>
		/// Compared in OnTick against the same Context().GetTotalBytes() value used when ShowHints
		/// sets it.
		/// </summary>
		private long									nextReminder;
		private readonly List<ProducerEffect>			producers	= new List<ProducerEffect>();
		private PathManager								paths;
		private bool									reminding;
		/// <summary>
		/// Set only on teardown and never cleared, after which Rebuild and ShouldRemind no longer
		/// act.
		/// </summary>
		private bool									finished;
		/// <summary>
		/// TimeSpan ticks are 100 ns, so this is 300,000,000.
		/// </summary>
		private readonly long							reminderInterval	= TimeSpan.FromSeconds(30d).Ticks;
		private CallbackScheduler						scheduler;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PlacementWatcher" /> class.
		/// </summary>
		/// <param name="o">Creates the path manager.</param>
		/// <param name="p">The scheduler.</param>
		public PlacementWatcher( Func<ISession, PathManager> o, CallbackScheduler p )
			: base()
		{ factory = o; scheduler = p; }

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Event for whenever a message is bubbling up through the model.
		/// </summary>
		/// <param name="o">The message.</param>
		public override void HandleMessage( IMessage o ) {

			// paths is null before GetSettings and after teardown, so every message is ignored in
			// those phases.
			if ( null == paths ) {
				return;
			}

			// This check stands apart from the else-if chain below, so the later checks still run
			// for the same message.
			if ( EventKey<TypesRemoved>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as TypesRemoved;

				if ( datum.Types.Contains( typeof( EntityBase ) ) ) {
					Rebuild();
				}
			}

			if ( EventKey<StyleApplied>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as StyleApplied;

				// Only style changes on elements whose footprint is among the loaded requirements
				// matter; the reminder check runs before Rebuild can tear things down.
				if ( requirements.Contains((RequirementNode)datum.Element.GetFootprint()) ) {
					if ( ShouldRemind() ) {
						ShowHints();
					}

					Rebuild();

					return;
				}
			}
			else if ( EventKey<TypesAdded>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as TypesAdded;

				if ( datum.Types.Contains( typeof( SecondaryItem ) ) ) {

					// Adding SecondaryItem types only rebuilds the grid and routes, and only while
					// the paths are active.
					paths.RefreshIfActive();

					return;
				}
			}
			else if ( EventKey<Refreshed>.BCc == ( (IMessage)o ).GetKey() ) {
				Rebuild();
			}
		}

		/// <summary>
		/// Called when [attach].
		/// </summary>
		public override void Activate() { ((Context<PlacementWatcher>)this).B().Attach( this, EventKey<StyleApplied>.BCc,
												 EventKey<TypesRemoved>.BCc,
												 EventKey<TypesAdded>.BCc,
												 EventKey<Refreshed>.BCc ); }

		/// <summary>
		/// Requests the producers and creates the path manager.
		/// </summary>
		public override void GetSettings() {
			// The count comes from the same entry that is added to the list, so a BXV of 3
			// requests three references to one binding.
			int numBinMesh = ((TrackerBase)GetName()).Store().Section21().Find(8271u).BXV;

			LinkBinding	binMesh = ((TrackerBase)GetName()).Store().Section21().Find(8271u);

			List<LinkBinding>	binMeshCollection = new List<LinkBinding>(numBinMesh);
			for(int i = 0; i < numBinMesh; i++) {
				binMeshCollection.Add(binMesh);
			}


			((Context<PlacementWatcher>)this).b().A( new BatchDispatchRequest() { Items = binMeshCollection, Callback = OnProducersLoaded } );

			// Rebuild does nothing until OnProducersLoaded has added at least one producer, even
			// though paths now exists.
			paths = factory( this );

			NotifyListeners();
		}

		/// <summary>
		/// Starts or stops the guidance depending on the requirement.
		/// </summary>
		private void Rebuild() {
			// Nothing starts or stops after teardown or before producers have loaded.
			if ( !finished && 0 < producers.Count ) {
				bool met = IsRequirementMet();
				if ( paths.IsActive() ) {
					if ( !met ) {
						// Both callbacks are removed before Dispose, and paths is set to null so
						// that HandleMessage drops later messages.
						scheduler.Unschedule( OnTick );
						scheduler.Unschedule( paths.Advance );

						paths.Dispose();
						paths = null;

						((Context<PlacementWatcher>)this).B().Unregister( EventKey<StyleApplied>.BCc, this );
						((Context<PlacementWatcher>)this).B().Unregister( EventKey<TypesRemoved>.BCc, this );
						((Context<PlacementWatcher>)this).B().Unregister( EventKey<TypesAdded>.BCc, this );
						((Context<PlacementWatcher>)this).B().Unregister( EventKey<Refreshed>.BCc, this );

						reminding = false;
						finished = true;
					}
				}
				else if ( met ) {
					// From here on, every scheduler tick advances all movers and checks the
					// reminder time.
					scheduler.Schedule( OnTick );
					scheduler.Schedule( paths.Advance );

					// Reset marks the paths active and requests path views; RefreshIfActive then
					// rebuilds the grid and any unfitting routes.
					paths.Reset();
					paths.RefreshIfActive();

					reminding = ShouldRemind();
				}
			}
		}

		/// <summary>
		/// Shows the hints again once the reminder time has passed.
		/// </summary>
		/// <param name="o">The elapsed time.</param>
		private void OnTick( float o ) {
			// Example: hints shown at value T set nextReminder to T + 300,000,000, and they repeat
			// once the value passes that point.
			if ( reminding && nextReminder < ( (TrackerBase)GetName() ).Context().GetTotalBytes() ) {
				ShowHints();
			}
		}

		/// <summary>
		/// Determines whether the producer's requirement is met.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the requirement is met; otherwise, <c>false</c>.
		/// </returns>
		private bool IsRequirementMet() {
			var producer = Enumerables.c<ProducerEffect>( producers );
			// Checked with an empty ShortcutKey array against the tracker's context.
			return producer.GetKind().MeetsRequirements( ((TrackerBase)GetName()).Context(), new ShortcutKey[0] );
		}

		/// <summary>
		/// Determines whether the hints should be shown.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the hints should be shown; otherwise, <c>false</c>.
		/// </returns>
		private bool ShouldRemind() {
			return !finished && IsRequirementMet();
		}

		/// <summary>
		/// Shows the hints.
		/// </summary>
		private void ShowHints() {
			reminding = true;

			var environment = ((Context<PlacementWatcher>)this).a().A<TrackedItems>().Root();
			// Only map items whose footprint Id is 8131 or 8124 get a hint view; each one gets an
			// attach request with the gX prefab at a zero position.
			var cellPoints = Enumerables.H<MapItem>( Enumerables.B<MapItem>( environment.Describe() ), p => 8131u == ((ModelEntity)p.GetFootprint()).Id
																|| 8124u == ((ModelEntity)p.GetFootprint()).Id );

			foreach ( var cellPoint in cellPoints ) {
				((Dispatcher)((Context<PlacementWatcher>)this).B()).A( new ViewAttachRequest() { TargetKind = cellPoint, PrefabPath = Messages2.gX(), Position = ClientConfig.Zero } );
			}

			// Every call pushes the next reminder a full interval ahead, so hints repeat at most
			// once per interval.
			nextReminder = ((TrackerBase)GetName()).Context().GetTotalBytes() + reminderInterval;
		}

		/// <summary>
		/// Called when the producers have loaded.
		/// </summary>
		/// <param name="o">The producers.</param>
		private void OnProducersLoaded( ICollection<ProducerEffect> o ) {
			// Repeated callbacks append to the list rather than replacing it.
			foreach ( var producer in o ) {
				producers.Add( producer );
			}

			{
				// The requirements come from the producer that Enumerables.c returns from this
				// batch, not from the whole accumulated list.
				ProducerEffect p = Enumerables.c<ProducerEffect>( o );
				var queries = p.GetKind().GetLinkedNodes();
				foreach ( var targets in Enumerables.c<Query, ICollection<RequirementNode>>( queries, q => q.Targets() ) ) {
					requirements.AddRange( targets );
				}
			}
		}
		#endregion // Methods
	}
}
