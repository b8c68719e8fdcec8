using Algorithms;
using App.Actions;
using App.Core;
using App.Scenes;
using App.Views;
using Common2;
using Configuration;
using Features;
using Game2;
using Logging;
using Text2;

using Views;

using System;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

namespace TutorialSteps {
	/// ====================================================================================================================
	/// <summary>	Moves animated views along random paths of the grid. </summary>
	/// ====================================================================================================================
    public sealed class PathManager : IPlayfieldListener, IDisposable {
		#region Fields

		private readonly ContactPresenter					presenter;
		private readonly ISession							session;
		private readonly IAnimationSink						sink;
		private GridPartition								grid;
		/// <summary>
		/// PathState does not override Equals or GetHashCode, so movers are keyed by reference.
		/// </summary>
		private readonly Dictionary<PathState, PathMover>	movers = new Dictionary<PathState, PathMover>();

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PathManager" /> class.
		/// </summary>
		/// <param name="o">The session.</param>
		/// <param name="p">The animation sink.</param>
		public PathManager( ISession o, IAnimationSink p)
			: base()
		{
			presenter = o.GetName();
			session = o;
			sink = p;

			// At construction there are no movers yet, so this only builds the grid.
			RebuildPaths();
		}

		#endregion // Constructors

		#region Properties

		public bool		IsActive() { return active; }
		private void	SetActive( bool o ) { active = o; }
        
		private bool		active;

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Activates the paths and loads their views.
		/// </summary>
		internal void Reset() {
			SetActive( true );
			// Each call loads one asset, and each loaded object becomes a mover, so one Reset adds
			// two movers.
			LoadPathView();
			LoadPathView();
		}

		/// <summary>
		/// Called when [detach].
		/// </summary>
		public void Dispose() { ClearPaths( ); }

		/// <summary>
		/// Loads a view that follows a path.
		/// </summary>
		internal void LoadPathView() {
			presenter.Store().LoadAssets<GameObject>( new string[] { Messages2.Vg() }, new Callback<GameObject>( OnPathViewsLoaded ), null, true );
		}

		/// <summary>
		/// Removes all paths.
		/// </summary>
		internal void ClearPaths() {
			// Every view is handled before the map is cleared. The PathMover values are dropped
			// without a Release call.
			foreach ( var entry in movers ) {
				entry.Key.view.d();
			}
			movers.Clear();
		}

		/// <summary>
		/// Rebuilds the paths when active.
		/// </summary>
		internal void RefreshIfActive() {
			// While inactive, the grid from the last build is kept as it is.
			if ( !IsActive() )
				return;

			RebuildPaths();
		}

		/// <summary>
		/// Rebuilds the grid and replaces routes that no longer fit it.
		/// </summary>
		private void RebuildPaths() {
			// The grid is rebuilt on every call. Routes still inside it from their current
			// progress keep moving; others get a new two-cell route at a random progress.
			grid = new GridPartition( ( (TrackerBase)presenter ).Context() );

			// Only fields of each key change, not the set of keys, so enumerating the keys stays
			// valid.
			foreach ( PathState state in movers.Keys ) {
				bool flag = state.route.ContainsFrom( state.progress, grid.Cells );

				if ( !flag ) {
					var route = PickRoute( );

					var pathFinal = new ClientConfig[route.GetPoints().Length];

					for ( int i = 0; i < route.GetPoints().Length; i++ ) {
						var cell = route.GetPoints()[i];
						pathFinal[i] = new ClientConfig( cell.X(), 0f, cell.Y() );
					}

					state.curve = new Polyline( pathFinal );
					state.route = route;
					// A random starting point, so replaced movers do not all begin at a cell.
					state.progress = Random.value;
				}
			}
		}

		/// <summary>
		/// Called when the path views have loaded.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <param name="p">The p.</param>
		private void OnPathViewsLoaded( Dictionary<string, GameObject> o, object[] p ) {
			if ( null == grid ) {
				RefreshIfActive();
			}

			foreach ( GameObject skin in o.Values ) {
				// Each loaded object needs ButterflyBody on its root, or body.A throws on null.
				ButterflyBody body = skin.GetComponent( typeof( ButterflyBody ) ) as ButterflyBody;
				body.A( sink );

				AddMover( body );
			}
		}

		/// <summary>
		/// Adds a mover for the view.
		/// </summary>
		/// <param name="o">The o.</param>
		private void AddMover( ButterflyBody o ) {

			WeightedPath route = PickRoute( );

			ClientConfig[] pointsFinal = new ClientConfig[route.GetPoints().Length];
			for ( int i = 0; i < route.GetPoints().Length; i++ ) {
				var cell = route.GetPoints()[i];
				pointsFinal[i] = new ClientConfig( cell.X(), 0f, cell.Y() );
			}

			PathState state = new PathState() { view = o, curve = new Polyline( pointsFinal ), route = route, progress = Random.value };
			// A zero-length curve, such as two cells at the same position, gives no mover. Advance
			// also skips states that become invalid.
			if ( state.IsValid() ) {
				movers.Add( state, new PathMover( state, ExtendRoute ) );
			}
		}

		/// <summary>
		/// Picks a random route of two neighbouring cells.
		/// </summary>
		/// <returns></returns>
		private WeightedPath PickRoute( ) {
			// A random cell and then a random neighbour from its a() list. The int overload of
			// Random.Range excludes the upper bound, so both indices stay in range. The grid must
			// be non-empty and every cell needs a neighbour.
			var p = grid.Cells[Random.Range(0, grid.Cells.Length)];
			var q = grid.CellAt( ( (aJ)p ).a()[Random.Range( 0, ( (aJ)p ).a().Length )] );

			return new WeightedPath( new GridPartition.GridCell[] { p, q } );
		}

		/// <summary>
		/// Extends a finished route from its last two cells.
		/// </summary>
		/// <param name="o">The route.</param>
		/// <param name="p">The last cell.</param>
		/// <param name="q">The cell before the last.</param>
		/// <returns></returns>
		private WeightedPath ExtendRoute( WeightedPath o, GridPartition.GridCell p, GridPartition.GridCell q ) {
			// A route of fewer than two points cannot be extended and yields null.
			if ( null != o.GetPoints() && 1 < o.GetPoints().Length ) {
				var current = grid.CellOf( p );
				var previous = grid.CellOf( q );

				List<GridPartition.GridCell> cells = new List<GridPartition.GridCell>();
				cells.Add( current );
				// At a cell with one neighbour the walk goes back. Otherwise it chooses among the
				// neighbours other than the previous cell.
				Func<GridPartition.GridCell> pickNext = ( ) => {
					if ( ( (aJ)current ).a().Length == 1 ) {
						return grid.CellAt( ( (aJ)current ).a()[0] );
					}
					return grid.CellAt( MathUtil.PickRandom<int>( Enumerables.H<int>( ( (aJ)current ).a(), neighbor => neighbor != ( (aJ)previous ).A() ) ) );
				};

				// At most 10 cells, including the start. The walk stops early at a cell with 1, 3
				// or 4 neighbours, so cells with 2 neighbours never end a route.
				int lenMax = 10;
				while ( cells.Count < lenMax ) {
					var next = pickNext();

					cells.Add( next );
					if ( IsEndpoint( next ) ) {
						break;
					}

					// The window slides one cell, so the next pick avoids the cell just left.
					current = cells[cells.Count - 1];
					previous = cells[cells.Count - 2];
				}

				return new WeightedPath( cells.ToArray() );
			}
			return null;
		}

		/// <summary>
		/// Determines whether a route may end at the cell.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <returns>
		///   <c>true</c> if the route may end there; otherwise, <c>false</c>.
		/// </returns>
		private bool IsEndpoint( GridPartition.GridCell o ) { return ( (aJ)o ).a().Length == 1 || ( (aJ)o ).a().Length == 3 || ( (aJ)o ).a().Length == 4; }

		/// <summary>
		/// Advances all valid paths.
		/// </summary>
		/// <param name="o">The elapsed time.</param>
		internal void Advance( float o ) {
			foreach ( var entry in movers ) {
				if ( entry.Key.IsValid() ) {
					entry.Value.Advance( o );
				}
			}
		}
		#endregion // Methods

		#region Types

		public class PathState {
			/// <summary>
			/// A mover needs a curve of positive length and a route. Advance checks this on every
			/// call.
			/// </summary>
			public bool IsValid(  ) { return null != curve && 0f < curve.TotalLength() && null != route; }

			public ButterflyBody	view;
			public WeightedPath		route;
			public Polyline			curve;
			public float			progress;
		}

		#endregion // Types
	}
}
