using System;
using System.Collections.Generic;

using UnityEngine;

using Models;
using Sessions;

namespace Life.Unity.Utility
{
	/// <summary>
	/// Common helper methods for all (new) Unity UI related objects.
	/// </summary>
	public static class UnityUIHelper
	{
		/// <summary>
		/// Snapshot of a scroll view's local position and its panel's clip offset, taken at
		/// construction so Reset can put both back later. A null scroll view gives a helper whose
		/// Reset does nothing.
		/// </summary>
		public class ResetScrollViewHelper
		{
			private UIScrollView scrollView;
			private Vector3 scrollViewLocalPosition;
			
			private UIPanel uiPanel;
			private Vector3 uiPanelClipOffset;
			
			public ResetScrollViewHelper(UIScrollView scrollView)
			{
				if(null != scrollView)
				{
					this.scrollView = scrollView;
					this.scrollViewLocalPosition = this.scrollView.gameObject.transform.localPosition;
					
					// The panel is searched from the scroll view upwards. If none is found, only
					// the scroll view position is restored on reset.
					this.uiPanel = NGUITools.FindInParents<UIPanel>(this.scrollView.gameObject);
					if(null != this.uiPanel)
					{
						this.uiPanelClipOffset = this.uiPanel.clipOffset;
					}
				}
			}
			
			public void Reset()
			{
				if(null != this.scrollView)
				{
					// Always reset position.
					this.scrollView.ResetPosition();
					this.scrollView.transform.localPosition = this.scrollViewLocalPosition;
					
					if(null != this.uiPanel)
					{
						this.uiPanel.clipOffset = this.uiPanelClipOffset;

						// Bounds are recalculated only when the scroll view is restricted to a
						// panel that exists.
						if(this.scrollView.restrictWithinPanel
							&& null != this.scrollView.panel)
						{
							// Update bounds.
							this.scrollView.RestrictWithinBounds(true);
						}

						// Pre fix to allow proper, non animated reset. Fade-On bug fix.
						SpringPanel existingSpringPanel = UnityComponentHelper.FindComponent<SpringPanel>(this.uiPanel, true);
						if(null != existingSpringPanel)
						{
							GameObject.Destroy(existingSpringPanel);
						}

                        // Position and clip offset are restored a second time because the bounds
                        // restriction above may have moved them.
                        this.scrollView.ResetPosition();
                        this.scrollView.transform.localPosition = this.scrollViewLocalPosition;
                        this.uiPanel.clipOffset = this.uiPanelClipOffset;
					}
				}
			}
			
			/// <summary>
			/// The helpers are built into a list right away, so each snapshot holds the position at
			/// call time and not at enumeration time. Inactive scroll views are included only when
			/// includeInactive is true.
			/// </summary>
			public static IEnumerable<ResetScrollViewHelper> CollectScrollViews(GameObject parent, bool includeInactive)
			{
				List<ResetScrollViewHelper> helpers = new List<ResetScrollViewHelper>();
				foreach(var scrollView in UnityGameObjectHelper.FindComponentsRecursively<UIScrollView>(parent, includeInactive))
				{
					helpers.Add(new ResetScrollViewHelper(scrollView));
				}
				return helpers;
			}
			
			/// <summary>
			/// A null collection is ignored. Each helper restores only its own snapshot.
			/// </summary>
			public static void ResetScrollViewHelpers(IEnumerable<ResetScrollViewHelper> helpers)
			{
				if(null == helpers)
				{
					return;
				}
				foreach(var helper in helpers)
				{
					helper.Reset();
				}
			}
		}
		
		/// <summary>
		/// Gets the icon image string.
		/// </summary>
		/// <returns>
		/// The icon image string.
		/// </returns>
		/// <param name='asset'>
		/// Asset.
		/// </param>
		public static string GetIconString(string asset)
		{
			// Wraps the asset name in braces, e.g. "coin" gives "{coin}".
			return "{" + asset + "}";
		}
		
		/// <summary>
		/// Creates a child UI box. If the optional prefab is specified it is used as a base for the child, otherwise a standard
		/// empty box child is created. If cloneTransform is given then transform attributes of the new child (position, scale, rotation)
		/// are set to the prefabs ones. Alternatively just set the specific attributes for each child.
		/// </summary>
		/// <returns>
		/// The child.
		/// </returns>
		/// <param name='component'>
		/// UIBox.
		/// </param>
		/// <param name='prefab'>
		/// Prefab Optional Prefab.
		/// </param>
		/// <param name='cloneTransform'>
		/// Clone Transform.
		/// </param>
		public static GameObject CreateChild(Component component, GameObject prefab = null, bool cloneTransform = false)
		{
			return CreateChild(component.gameObject, prefab, cloneTransform);
		}
		
		/// <summary>
		/// Creates a child UI box. If the optional prefab is specified it is used as a base for the child, otherwise a standard
		/// empty box child is created. If cloneTransform is given then transform attributes of the new child (position, scale, rotation)
		/// are set to the prefabs ones. Alternatively just set the specific attributes for each child.
		/// </summary>
		/// <returns>
		/// The child.
		/// </returns>
		/// <param name='parent'>
		/// GameObject.
		/// </param>
		/// <param name='prefab'>
		/// Prefab Optional Prefab.
		/// </param>
		/// <param name='cloneTransform'>
		/// Clone Transform.
		/// </param>
		public static GameObject CreateChild(GameObject parent, GameObject prefab = null, bool cloneTransform = false)
		{
			GameObject child;
			if(null != prefab)
			{
				child = NGUITools.AddChild(parent, prefab);
			}
			else
			{
				child = NGUITools.AddChild(parent);
			}

			// cloneTransform reads the prefab's transform, so it needs a non-null prefab.
			if(cloneTransform)
			{
				Transform t = child.transform;
				t.localPosition	= new Vector3(prefab.transform.localPosition.x,	prefab.transform.localPosition.y, prefab.transform.localPosition.z);
				t.localScale 	= new Vector3(prefab.transform.localScale.x,    prefab.transform.localScale.y, prefab.transform.localScale.z);
            	t.localRotation = new Quaternion(prefab.transform.localRotation.x, prefab.transform.localRotation.y, prefab.transform.localRotation.z, prefab.transform.localRotation.w);
			}

			// As initialization wasn't triggered because of the delayed detach call
			// lets do it here.
			UnityGameObjectHelper.Init(child);

			return child;
		}
		
		/// <summary>
		/// Sets the game object's parent to the given one and adjusts it's position
		/// and rotation.
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="child">Child.</param>
		public static void AddChild(GameObject parent, GameObject child)
		{
			// A null parent leaves the child untouched. Otherwise the child gets an identity local
			// transform and takes the parent's layer.
			if (parent != null)
			{
				Transform t = child.transform;
				t.parent = parent.transform;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
				child.layer = parent.layer;
			}
		}
		
		public static string GetTimeString(int seconds)
		{
            // Hours are not wrapped at 24. Examples: 3725 gives "1:02:05" and 90000 gives
            // "25:00:00".
            return string.Format("{0}:{1:00}:{2:00}", seconds / 3600, (seconds % 3600) / 60, seconds % 60);
		}
		
		public static string GetOfferLocalizationTag(Component2 offerDefinition)
		{
            // The offer's own description wins. The owner's description is used when it is null or
            // empty.
            if(!string.IsNullOrEmpty(((RequirementNode)offerDefinition).Description))
            {
                return ((RequirementNode)offerDefinition).Description;
            }
            
			return offerDefinition.GetOwner().Description;
		}
		
		#region Prefab Cache Handling
		
		private static readonly string prefabCacheObjectName = "_Prefabs";
		
		/// <summary>
        /// Layer to prefab object cache.
        /// </summary>
		private static readonly Dictionary<int, GameObject> prefabCacheByLayer = new Dictionary<int, GameObject>();
		
		/// <summary>
		/// Hides the prefab.
		/// </summary>
		/// <remarks>
		/// Attach objects to a proper prefab parent to keep the scene structure
		/// clean. This function supports multiple layers, so that the correct
		/// layer bit mask can be used for the given prefabs.
		/// </remarks>
		/// <param name="gameObjects">Prefabs to hide.</param>
		public static void HidePrefabs(params GameObject[] gameObjects)
		{
			foreach(GameObject gameObject in gameObjects)
			{
				// Each object is parented under an inactive holder for its own layer, so the
				// holder's layer matches the prefab's layer bit mask.
				GameObject prefabCache = GetPrefab(gameObject.layer);
                gameObject.transform.parent = prefabCache.transform;
                gameObject.SetActive(false);
			}
		}
		
		private static GameObject GetPrefab(int layer)
		{
			// The holder is created on first use for a layer and reused after that. It is named
			// "_Prefabs_" plus the layer name, e.g. "_Prefabs_UI", and starts inactive.
			if(prefabCacheByLayer.ContainsKey(layer))
			{
				return prefabCacheByLayer[layer];
			}
			else
			{
				GameObject gameObject = new GameObject(string.Format("{0}_{1}", prefabCacheObjectName, LayerMask.LayerToName(layer)));
                gameObject.layer = layer;
                gameObject.SetActive(false);
                prefabCacheByLayer.Add(layer, gameObject);
				return gameObject;
			}
		}
		
		#endregion
		
		#region Panel/Scroll Bar Helper
		
		/// <summary>
		/// Springs the panel of the surrounding scroll view so that the given target
		/// is moved to the panel's center.
		/// </summary>
		/// <param name='target'>
		/// Target to move to.
		/// </param>
		/// <param name='orientation'>
		/// Currently unused.
		/// </param>
		public static void SpringPanelTo(GameObject target, string orientation = "center")
		{
			// The target must have a UIScrollView among its parents.
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(target);
    		Vector3[] corner = sv.panel.worldCorners;
    		// Corners 0 and 2 are opposite, so their midpoint is the panel centre in world space.
    		Vector3 v = (corner[2] + corner[0]) / 2f;
    		
    		// Clears drag momentum so it does not fight the spring.
    		sv.currentMomentum = Vector3.zero;
    		
			Transform ct = sv.panel.cachedTransform;

			// Both points go into the panel's local space, so their difference is the local shift
			// needed. Example: target at (300, 0) and centre at (100, 0) give pos (200, 0), and
			// the panel springs to its localPosition minus (200, 0).
			Vector3 offset = ct.InverseTransformPoint(target.transform.position);
			Vector3 cOffset = ct.InverseTransformPoint(v);
			Vector3 pos = offset - cOffset;

			// Axes the scroll view cannot move along are not changed. z is always left as it is.
			if (!sv.canMoveHorizontally) pos.x = 0f;
			if (!sv.canMoveVertically) pos.y = 0f;
			pos.z = 0f;
			
			SpringPanel.Begin(sv.panel.cachedGameObject, ct.localPosition - pos, 8f);
		}
		
		#endregion
		
		/// <summary>
		/// Makes the pixel perfect for the given instance and subsequent
		/// widgets (i.e. children that are widgets).
		/// </summary>
		/// <param name="t">T.</param>
		public static void MakePixelPerfect(Transform t)
		{
			UIWidget widget = t.GetComponent<UIWidget>();
			
			// Recursion stops at the first widget on each branch. Children of a widget are not
			// visited here.
			if(null != widget)
			{
				widget.MakePixelPerfect();
				return;
			}
			
			// Transforms without a widget get their local position rounded before their children
			// are visited.
			t.localPosition = NGUITools.Round(t.localPosition);

			for(int i = 0, count = t.childCount; i < count; ++i)
			{
				MakePixelPerfect(t.GetChild(i));
			}
		}
		
		/// <summary>
		/// Calls the Refresh function on the UIPanel instances of all widgets below the given game object.
		/// This will force to have a redraw.
		/// </summary>
		public static void RefreshParentPanels(GameObject gameObject)
        {
			// Each panel is refreshed at most once, even when many widgets share it. Only active
			// widgets are searched.
			List<UIPanel> processedPanels = new List<UIPanel>();
            foreach (var widget in UnityGameObjectHelper.FindComponentsRecursively<UIWidget>(gameObject, false))
            {
                if (null != widget.panel && !processedPanels.Contains(widget.panel))
                {
					processedPanels.Add(widget.panel);
                    widget.panel.Refresh();
                }
            }
		}
		
		/// <summary>
		/// Sets the active state of the given game object. Additionally NotifyStateChanged is
		/// called.
		/// </summary>
		/// <param name='gameObject'>
		/// Game object.
		/// </param>
		/// <param name='state'>
		/// State.
		/// </param>
		public static void SetActive(GameObject gameObject, bool state)
		{
			gameObject.SetActive(state);
			// The state is set first so that receivers of the notifications see it.
			NotifyStateChanged(gameObject);
		}

		/// <summary>
		/// Sets the active state of the given game object.
		/// </summary>
		/// <param name='gameObject'>
		/// Game object.
		/// </param>
		/// <param name='state'>
		/// State.
		/// </param>
		public static void SetActiveSilent(GameObject gameObject, bool state)
		{
			gameObject.SetActive(state);
		}
		
		/// <summary>
		/// Calls CreatePanel for all child object. This is necessary
		/// for if the scroll view can grow in the direction of its childs.
		/// 
		/// In addition this call is forwarded to the parent objects
		/// because the parent need to adjust its bounds for further
		/// grow of the objects.
		/// </summary>
		/// <param name="gameObject"></param>
		public static void NotifyStateChanged(GameObject gameObject)
		{
			// DontRequireReceiver lets objects without a handler pass silently. The message goes
			// down to children first, then up to parents.
			gameObject.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessageUpwards("RefreshParentMessage", SendMessageOptions.DontRequireReceiver);
		}
	}
}
