using App.Actions;
using App.Scenes;
using App.Views;
using Common2;
using Game2;
using Text2;

using Views;

using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

namespace App.Scenery {
	/// ====================================================================================================================
	/// <summary>	Addressable decorative Game Object View. </summary>
	/// ====================================================================================================================
	public sealed class DecorationSpawner : IPlayfieldListener {
		#region Fields

		private readonly ContactPresenter		presenter;
		private readonly IAnimationSink			sink;
		/// <summary>
		/// Every ButterflyBody found across all loaded and cloned assets, whether or not it is
		/// active.
		/// </summary>
		private List<ButterflyBody>				bodies = new List<ButterflyBody>();
		/// <summary>
		/// The asset load while it runs; OnAssetsLoaded clears it.
		/// </summary>
		private App.Threading.IStreamReader			load;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DecorationSpawner" /> class.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <param name="p">The p.</param>
		/// <param name="q">The q.</param>
		public DecorationSpawner( ISession o, IAnimationSink p, string[] q )
			: base()
		{
			presenter = o.GetName();
			sink = p;

			// All setup happens in OnAssetsLoaded. Until the callback fires, the spawner holds no
			// bodies.
			load = presenter.Store().LoadAssets<GameObject>( q, new Callback<GameObject>( OnAssetsLoaded ), null, true );
		}

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Cancels the asset load while it still runs, so it calls nothing back. A finished load
		/// is left alone, as cancelling it would unload the bundles that it shares.
		/// </summary>
		public void Release() {
			if ( null != load ) {
				load.ReadLine( true );
				load = null;
			}
		}

		/// <summary>
		/// Called when the decoration assets have loaded.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <param name="p">The p.</param>
		private void OnAssetsLoaded( Dictionary<string, GameObject> o, object[] p ) {
			load = null;
			foreach ( var datum in o ) {
				// Keys are tested with Contains in this order, so a key matching several names
				// takes the first branch.
				if ( datum.Key.Contains( Messages2.VF() ) || datum.Key.Contains( Messages2.Vf() ) ) {
					// Five copies per matching asset. Pass 0 uses the loaded object itself and
					// passes 1 to 4 are Instantiate clones.
					for ( int count = 0; count < 5; count++ ) {
						var skin = datum.Value;
						if ( 0 < count ) {
							skin = UnityEngine.Object.Instantiate(datum.Value) as GameObject;
						}

						// The true argument includes inactive children, so disabled bodies are
						// configured too.
						foreach (var component in skin.GetComponentsInChildren(typeof(ButterflyBody), true)) {
							var item = component as ButterflyBody;

							bodies.Add(item);

							item.A(sink);
							// Random offset per body: x in 0..35, y fixed at 1.5, z in -35..-5.
							item.A(new ClientConfig(Random.Range(0f, 35f), 1.5f, -Random.Range(5f, 35f)));
						}
					}
				}
				else if ( datum.Key.Contains( Messages2.VG() ) ) {
					// Three copies. Unlike the branch above, these bodies get no offset.
					for ( int count = 0; count < 3; count++ ) {
						var skin = datum.Value;
						if ( 0 < count ) {
							skin = UnityEngine.Object.Instantiate(datum.Value) as GameObject;
						}

						foreach (var component in skin.GetComponentsInChildren(typeof(ButterflyBody), true)) {
							var item = component as ButterflyBody;

							bodies.Add(item);

							item.A(sink);
						}
					}
				}
				else if ( datum.Key.Contains( Messages2.Uq() ) ) {
					// Parented to the main camera one unit along its local forward axis.
					// Camera.main must exist when the assets arrive.
					datum.Value.transform.parent = Camera.main.transform;
					datum.Value.transform.localPosition = Vector3.forward;
				}
			}
		}
		#endregion // Methods
	}
}
