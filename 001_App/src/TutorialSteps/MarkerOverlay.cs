/*
 * Draws and handles tutorial overlays over map regions, each built from a region label parsed as
 * an SVG path. Initialize must run first. It stores the item, hooks window input and builds
 * invisible trigger colliders for regions from LoadExcept. It also starts loading the materials.
 * Outlines and frames for regions from Load are built only after the outline material arrives, and
 * only then does the overlay attach to the session. Taps that report Miss are raycast against the
 * colliders and raise Selected. Depth comes from depthRange: highlights at 0.25, colliders 0.5,
 * frames 0.65, outlines 0.75.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Core;
using App.Scenes;
using App.Views;
using Behaviors;
using Common2;
using Core;
using Game2;
using Handlers;
using Models;
using Nodes;
using UnityEngine;
using Views;

namespace TutorialSteps
{
	public sealed class MarkerOverlay : IPlayfieldListener
	{
		private static readonly string outlineMaterialPath = Text2.Messages2.VI();
		private static readonly string frameMaterialPath = Text2.Messages2.Vi();
		private static readonly string highlightMaterialPath = Text2.Messages2.gw();

		/// <summary>
		/// Each map owns its GameObjects: rebuilds destroy every entry before clearing, and
		/// ClearRaycastTargets destroys a collider before removing its key.
		/// </summary>
		private readonly Dictionary<MapRegion, GameObject> outlines = new Dictionary<MapRegion, GameObject>();
		private readonly Dictionary<MapRegion, GameObject> frames = new Dictionary<MapRegion, GameObject>();
		private readonly Dictionary<MapRegion, GameObject> colliders = new Dictionary<MapRegion, GameObject>();
		private readonly Dictionary<MapRegion, GameObject> highlights = new Dictionary<MapRegion, GameObject>();

		/// <summary>
		/// Raised from OnWindowInput with the region whose collider was hit.
		/// </summary>
		private EventHandler<SelectedEventArgs> selected;
		private readonly ISession session;
		private readonly WidgetWindow[] windows;
		private readonly FloatRange depthRange;
		private Material outlineMaterial;
		private Material frameMaterial;
		private Material highlightMaterial;
		/// <summary>
		/// Set by Initialize; the rebuild and query methods read its parent's placements or regions
		/// through it.
		/// </summary>
		private SecondaryItem item;

		public void AddSelectedHandler(EventHandler<SelectedEventArgs> handler)
		{
			this.selected = (EventHandler<SelectedEventArgs>)Delegate.Combine(this.selected, handler);
		}

		public void RemoveSelectedHandler(EventHandler<SelectedEventArgs> handler)
		{
			this.selected = (EventHandler<SelectedEventArgs>)Delegate.Remove(this.selected, handler);
		}

		public MarkerOverlay(ISession session, WidgetWindow[] windows, FloatRange depthRange)
		{
			this.session = session;
			this.windows = windows;
			this.depthRange = depthRange;
		}

		internal void Initialize(SecondaryItem secondaryItem)
		{
			this.item = secondaryItem;
			foreach (WidgetWindow window in this.windows)
			{
				window.StateChanged(new EventHandler<WidgetWindow.WindowInputEventArgs>(this.OnWindowInput));
			}
			// Colliders are built at once because they need no material; outlines wait for
			// OnMaterialsLoaded.
			this.RebuildColliders();
			AssetLoader loader = this.session.GetName().Store();
			string[] values = new string[]
			{
				MarkerOverlay.outlineMaterialPath,
				MarkerOverlay.frameMaterialPath
			};
			// Outline and frame materials are requested together; OnMaterialsLoaded assigns them
			// by enumeration order.
			loader.LoadAssets<Material>(values, new Callback<Material>(this.OnMaterialsLoaded), null, true);
			this.session.GetName().Store().LoadAsset<Material>(MarkerOverlay.highlightMaterialPath, new Callback<Material>(this.OnHighlightMaterialLoaded), true);
		}

		internal void ClearRaycastTargets()
		{
			// Outlines are rebuilt first, then colliders for regions of current placements are
			// removed so they can no longer be picked.
			this.RebuildOutlines();
			IEnumerable<MapRegion> picked = this.GetPickedRegions();
			foreach (MapRegion region in picked)
			{
				// The picked set filters through HasCollider, so each region yielded here has a
				// collider entry.
				UnityEngine.Object.Destroy(this.colliders[region]);
				this.colliders.Remove(region);
			}
		}

		internal ICollection<MapRegion> FindOverlappingNodes(MapRegion region)
		{
			// About 1.00002: two points closer than this count as shared between the two outlines.
			float maxDistance = Mathf.Pow(1.00001f, 2f);
			ICollection<ClientConfig> referencePoints = PathBuilder.BuildPath(SvgPathParser.ParsePath(region.Label));
			List<MapRegion> list = new List<MapRegion>();
			NkListDescriptor21 placements = ((Sessions.MessageBase)this.item).GetParent().Queues();
			foreach (Placement placement in placements)
			{
				// The region's own placement is skipped so a region is never reported as
				// overlapping itself.
				if ((ModelEntity)placement.GetNode() != (ModelEntity)region)
				{
					ICollection<ClientConfig> points = PathBuilder.BuildPath(SvgPathParser.ParsePath(placement.GetNode().Label));
					// A point of a placement's outline is compared with each reference point
					// through the distance test against maxDistance.
					IEnumerable<ClientConfig> shared = Enumerables.H<ClientConfig>(points, (ClientConfig point) => Enumerables.a<ClientConfig>(referencePoints, (ClientConfig reference) => (reference - point).Magnitude() < maxDistance));
					if (1 < Enumerables.B<ClientConfig>(shared))
					{
						list.Add(placement.GetNode());
					}
				}
			}
			return list;
		}

		internal void SetHighlight(MapRegion[] regions, bool visible)
		{
			// Showing highlights needs the highlight material. Until it has loaded, a visible
			// request does nothing and creates no objects for later.
			if (visible)
			{
				bool hasMaterial = null != this.highlightMaterial;
				if (hasMaterial)
				{
					MapRegion[] array = regions;
					for (int i = 0; i < array.Length; i++)
					{
						MapRegion region = array[i];
						bool exists = this.highlights.ContainsKey(region);
						if (exists)
						{
							// An existing highlight is reactivated instead of rebuilt, so each
							// region's mesh is created once and reused.
							GameObject highlight = this.highlights[region];
							highlight.SetActive(visible);
						}
						else
						{
							ICollection<ClientConfig> points = PathBuilder.BuildPath(SvgPathParser.ParsePath(region.Label));
							GameObject gameObject = MeshFactory.CreateTiledMesh(points, new ClientConfig(0f, 0f, 0f), this.highlightMaterial, ClientConfig.FR);
							// Only z is changed, placing highlights at a quarter of the depth
							// range.
							gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, this.depthRange.Lerp(0.25f));
							this.highlights.Add(region, gameObject);
						}
					}
				}
			}
			else
			{
				// Hiding only deactivates cached highlights; it destroys none, and regions never
				// shown are skipped.
				MapRegion[] array = regions;
				for (int i = 0; i < array.Length; i++)
				{
					MapRegion key = array[i];
					bool exists = this.highlights.ContainsKey(key);
					if (exists)
					{
						GameObject highlight = this.highlights[key];
						highlight.SetActive(visible);
					}
				}
			}
		}

		private void OnWindowInput(object sender, WidgetWindow.WindowInputEventArgs args)
		{
			// Only presses of kind Miss are examined; other press kinds are left to other
			// handlers.
			bool missed = args.Input().GetPressKind() == TapDetector.PressKind.Miss;
			if (missed)
			{
				Ray ray = Camera.main.ScreenPointToRay((Vector3)args.Input().GetPointerScreen());
				// RaycastAll returns hits in no set order, so the first listed hit that matches a
				// collider wins, not necessarily the nearest.
				RaycastHit[] hits = Physics.RaycastAll(ray);
				for (int i = 0; i < hits.Length; i++)
				{
					RaycastHit hit = hits[i];
					// Matches collider entries whose GameObject is the object hit, and GetKey maps
					// them to their regions.
					IEnumerable<KeyValuePair<MapRegion, GameObject>> matches = Enumerables.H<KeyValuePair<MapRegion, GameObject>>(this.colliders, (KeyValuePair<MapRegion, GameObject> entry) => entry.Value == hit.transform.gameObject);
					IEnumerable<MapRegion> regions = Enumerables.c<KeyValuePair<MapRegion, GameObject>, MapRegion>(matches, new Func<KeyValuePair<MapRegion, GameObject>, MapRegion>(MarkerOverlay.GetKey));
					MapRegion region = Enumerables.D<MapRegion>(regions);
					bool found = (ModelEntity)null != (ModelEntity)region;
					if (found)
					{
						bool hasHandlers = this.selected != null;
						if (hasHandlers)
						{
							this.selected(this, new MarkerOverlay.SelectedEventArgs(region));
						}
						// The input is marked handled when a region is found, even if no Selected
						// handler is attached.
						args.MarkHandled();
						break;
					}
				}
			}
		}

		private void OnMaterialsLoaded(Dictionary<string, Material> materials, object[] state)
		{
			Dictionary<string, Material>.Enumerator enumerator = materials.GetEnumerator();
			bool hasFirst = enumerator.MoveNext();
			if (hasFirst)
			{
				// The first material becomes the outline and the second the frame; if only one
				// arrives, the frame material stays unset.
				this.outlineMaterial = enumerator.Current.Value;
				bool hasSecond = enumerator.MoveNext();
				if (hasSecond)
				{
					this.frameMaterial = enumerator.Current.Value;
				}
				this.RebuildOutlines();
			}
			// Attaches to the session even when no material arrived, in which case outlines are
			// never built here.
			this.session.Attach(this);
		}

		private void RebuildOutlines()
		{
			// Does nothing until the outline material has loaded, which keeps ClearRaycastTargets
			// from drawing outlines without one.
			bool missingMaterial = null == this.outlineMaterial;
			if (!missingMaterial)
			{
				foreach (KeyValuePair<MapRegion, GameObject> outline in this.outlines)
				{
					UnityEngine.Object.Destroy(outline.Value);
				}
				this.outlines.Clear();
				foreach (KeyValuePair<MapRegion, GameObject> frame in this.frames)
				{
					UnityEngine.Object.Destroy(frame.Value);
				}
				this.frames.Clear();
				IEnumerable<MapRegion> regions = MapRegion.Load(((Sessions.MessageBase)this.item).GetParent());
				foreach (MapRegion region in regions)
				{
					GameObject frameObject = null;
					try
					{
						ICollection<ClientConfig> points = PathBuilder.BuildPath(SvgPathParser.ParsePath(region.Label));
						GameObject outlineObject = MeshFactory.CreateOverlayMesh(points, ClientConfig.Zero, this.outlineMaterial, ClientConfig.FR * 8f);
						outlineObject.transform.position = new Vector3(outlineObject.transform.position.x, outlineObject.transform.position.y, this.depthRange.Lerp(0.75f));
						// Extends the far clip so the outline's depth is visible. Example: outline
						// z 50, camera z −10 and far clip 40 give max(40, 61) = 61.
						this.session.GetName().Cache().GetCamera().SetFarClip(Mathf.Max(this.session.GetName().Cache().GetCamera().GetFarClip(), outlineObject.transform.position.z + 1f - this.session.GetName().Cache().GetCamera().GetPosition().z));
						this.outlines.Add(region, outlineObject);
						frameObject = MeshFactory.CreateFrameMesh(points, ClientConfig.Zero, this.frameMaterial, ClientConfig.FR * 4f);
						frameObject.transform.position = new Vector3(frameObject.transform.position.x, frameObject.transform.position.y, this.depthRange.Lerp(0.65f));
						this.frames.Add(region, frameObject);
					}
					catch (Exception ex)
					{
						// Logs the exception, the partly built frame, all regions joined and the
						// failing region, then rethrows. Outlines already added stay in the map.
						Log.Severe(Text2.Messages2.VH(), Text2.Messages2.Vh(), new object[]
						{
							ex,
							frameObject,
							Behaviors.CollectionExtensions.Join(regions, Text2.Messages2.Jo()),
							region
						});
						throw;
					}
				}
			}
		}

		private void RebuildColliders()
		{
			foreach (KeyValuePair<MapRegion, GameObject> collider in this.colliders)
			{
				UnityEngine.Object.Destroy(collider.Value);
			}
			this.colliders.Clear();
			IEnumerable<MapRegion> regions = MapRegion.LoadExcept(((Sessions.MessageBase)this.item).GetParent());
			foreach (MapRegion region in regions)
			{
				ICollection<ClientConfig> points = PathBuilder.BuildPath(SvgPathParser.ParsePath(region.Label));
				// No material is passed, the renderer is destroyed and a trigger MeshCollider is
				// added, so these meshes only catch raycasts and draw nothing.
				GameObject gameObject = MeshFactory.CreateOverlayMesh(points, new ClientConfig(0f, 0f, 0f), null, ClientConfig.FR * 32f);
				UnityEngine.Object.Destroy(gameObject.renderer);
				gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, this.depthRange.Lerp(0.5f));
				gameObject.AddComponent<MeshCollider>().isTrigger = true;
				this.colliders.Add(region, gameObject);
			}
		}

		/// <summary>
		/// Only the first loaded entry is used; an empty result leaves highlights disabled.
		/// </summary>
		private void OnHighlightMaterialLoaded(Dictionary<string, Material> materials, object[] state)
		{
			Dictionary<string, Material>.Enumerator enumerator = materials.GetEnumerator();
			bool hasFirst = enumerator.MoveNext();
			if (hasFirst)
			{
				this.highlightMaterial = enumerator.Current.Value;
			}
		}

		private IEnumerable<MapRegion> GetPickedRegions()
		{
			NkListDescriptor21 placements = ((Sessions.MessageBase)this.item).GetParent().Queues();
			// Keeps placements whose region still has a collider, then maps each one to its
			// region.
			IEnumerable<Placement> picked = Enumerables.H<Placement>((IEnumerable<Placement>)placements, new Func<Placement, bool>(this.HasCollider));
			return Enumerables.c<Placement, MapRegion>(picked, new Func<Placement, MapRegion>(MarkerOverlay.GetRegion));
		}

		private static MapRegion GetKey(KeyValuePair<MapRegion, GameObject> entry)
		{
			return entry.Key;
		}

		private bool HasCollider(Placement placement)
		{
			return this.colliders.ContainsKey(placement.GetNode());
		}

		private static MapRegion GetRegion(Placement placement)
		{
			return placement.GetNode();
		}

		/// <summary>
		/// Carries the region whose collider was hit.
		/// </summary>
		public class SelectedEventArgs : EventArgs
		{
			public SelectedEventArgs(MapRegion node)
			{
				this.Node = node;
			}

			public MapRegion Node { get; private set; }
		}
	}
}
