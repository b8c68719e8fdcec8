/*
 * Displays an icon texture for a map item. Show stores an item taken from the supplied sequence.
 * AssignFacade either finishes loading at once when there is no UIAdvancedTexture, or asks
 * TileLoader for the footprint texture and keeps the request in iconRequest so ReleaseChildren can
 * release it while it is pending. OnIconsLoaded applies the texture and raises the load events.
 */
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueTileObjectIconContainerBase : LifeViewMonoBehaviour.DialogueBase, global::App.Scenes.IEntityHandler
	{
		/// <summary>
		/// When set and the item has path nodes, the icon comes from a path node's footprint
		/// instead of the item's own.
		/// </summary>
		public bool DisplayUpgradeFromItem;
		private global::Nodes.MapItem sourceJobs;
		private global::App.Scenes.IPoolable iconRequest;

		protected DialogueTileObjectIconContainerBase()
		{
		}

		public override void AssignFacade(global::App.Actions.ContactPresenter o)
		{
			base.AssignFacade(o);
			// Without a texture widget there is nothing to load, so both load events fire at once.
			if ((Object) null == (Object) this.GetComponent<UIAdvancedTexture>())
			{
				this.RaiseLoadStarted();
				this.RaiseLoadCompleted();
			}
			else
			{
				global::Handlers.Block lxVar = this.sourceJobs.GetFootprint();
				if (this.DisplayUpgradeFromItem && 0 < this.sourceJobs.GetPathNodes().Count)
					lxVar = global::Algorithms.Enumerables.d<global::Nodes.MapItem>((global::System.Collections.Generic.IEnumerable<global::Nodes.MapItem>)this.sourceJobs.GetPathNodes()).GetFootprint();
				ApplicationViewMonoBehaviour.DialogueTileObjectIconContainerBase objectIconContainerBase = this;
				global::Handlers.Block[] lxArray = new global::Handlers.Block[1]{ lxVar };
				// The request is kept until OnIconsLoaded or ReleaseChildren clears it, and
				// sourceJobs must already be set by Show.
				objectIconContainerBase.iconRequest = global::Game2.TileLoader.LoadTextures(lxArray, new global::App.Views.Callback<Texture2D>(this.OnIconsLoaded), (object[]) null, this.GetFacade().Store());
			}
		}

		public override void ReleaseChildren()
		{
			if (this.iconRequest != null)
			{
				this.iconRequest.Release();
				this.iconRequest = (global::App.Scenes.IPoolable) null;
			}
			base.ReleaseChildren();
		}

		public void Show(System.Collections.Generic.IEnumerable<global::Nodes.MapItem> o)
		{
			this.sourceJobs = global::Algorithms.Enumerables.c<global::Nodes.MapItem>(o);
		}

		private void OnIconsLoaded(System.Collections.Generic.Dictionary<string, Texture2D> o, object[] p)
		{
			// Cleared first, so a later ReleaseChildren does not release a request that has
			// already finished.
			this.iconRequest = (global::App.Scenes.IPoolable) null;
			// An empty result still raises both load events but leaves the widget's texture
			// unchanged.
			if (0 < o.Count)
			{
				System.Collections.Generic.KeyValuePair<string, Texture2D> kvp = global::Algorithms.Enumerables.c<System.Collections.Generic.KeyValuePair<string, Texture2D>>((global::System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Texture2D>>)o);
				((UIWidget) this.GetComponent<UIAdvancedTexture>()).mainTexture = (Texture) kvp.Value;
				Life.Unity.Utility.UnityUIHelper.MakePixelPerfect(this.transform);
			}
			this.RaiseLoadStarted();
			this.RaiseLoadCompleted();
		}
	}
}
