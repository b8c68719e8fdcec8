using AnimationData;
using App.Actions;
using App.Core;
using App.Views;
using Common2;
using Configuration;
using Game2;
using Handlers;
using Nodes;
using Text2;

using System.Collections.Generic;

using UnityEngine;

namespace Features {
    public sealed class PreviewOverlay {
		#region Fields

		private static readonly string						MaterialKey = Messages2.gw();
		private readonly ContactPresenter					presenter;
		private Material									material;
		/// <summary>
		/// One object per region, created on the first show and reused. Objects are only
		/// deactivated here, never destroyed.
		/// </summary>
		private readonly Dictionary<MapRegion, GameObject>	overlays = new Dictionary<MapRegion, GameObject>();

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PreviewOverlay" /> class.
		/// </summary>
		/// <param name="o">The presenter.</param>
		public PreviewOverlay( ContactPresenter o ) { presenter = o; }

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Loads the overlay material.
		/// </summary>
		/// <param name="o">The o.</param>
		internal void LoadMaterial( SecondaryItem o ) { presenter.Store().LoadAsset<Material>( MaterialKey, new Callback<Material>( OnMaterialLoaded ), true ); }

		/// <summary>
		/// Hides all overlays.
		/// </summary>
		internal void HideOverlays() { foreach( var entry in overlays ) { entry.Value.SetActive( false ); } }

		/// <summary>
		/// Shows or hides the overlays of the given regions.
		/// </summary>
		/// <param name="o">The regions.</param>
		/// <param name="p">if set to <c>true</c> the overlays are shown.</param>
		internal void SetOverlaysVisible(IEnumerable<MapRegion> o, bool p)
		{
			if ( p )
			{
				// Nothing is created or shown until the material exists. OnMaterialLoaded calls
				// this again once it arrives.
				if ( null != material )
				{
					foreach (var datum in o)
					{
						if (overlays.ContainsKey(datum))
						{
							overlays[datum].SetActive(p);
						}
						else
						{
							// The region's Label is parsed as an SVG path, and the points are
							// turned into a tiled mesh using the loaded material.
							var constantPoints = PathBuilder.BuildPath(SvgPathParser.ParsePath(datum.Label));
							var skin = MeshFactory.CreateTiledMesh(constantPoints, new ClientConfig(0f, 0f, 0f), material, ClientConfig.FR);
							// Only z is overridden. x and y stay where the mesh factory placed
							// them.
							skin.transform.position = new Vector3(skin.transform.position.x, skin.transform.position.y, 3660.25f);

							overlays.Add(datum, skin);
						}
					}
				}
			}
			else
			{
				// Hiding never creates an overlay, and regions without one are ignored.
				foreach (var datum in o)
				{
					if (overlays.ContainsKey(datum))
					{
						overlays[datum].SetActive(p);
					}
				}
			}
		}

		/// <summary>
		/// Called when the overlay material has loaded.
		/// </summary>
		/// <param name="o">The loaded materials.</param>
		/// <param name="p">The arguments.</param>
		private void OnMaterialLoaded( Dictionary<string, Material> o, object[] p )
		{
			var entries = o.GetEnumerator();
			// Only the first loaded material is used. An empty result leaves material null, so no
			// overlay is ever shown.
			if ( entries.MoveNext() )
			{
				material = entries.Current.Value;
				SetOverlaysVisible( (IEnumerable<MapRegion>)((TrackerBase)presenter).Store().Section16().GetItem(), true );
				// This switches on every stored overlay, including ones for regions outside the
				// list just passed.
				foreach ( var entry in overlays )
				{
					entry.Value.SetActive( true );
				}
			}
		}

		#endregion // Methods
    }
}
