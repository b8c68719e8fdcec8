using System;
using System.Collections.Generic;
using System.Linq;

using App.Threading;
using App.Views;
using Common2;
using Game2;
using Nodes;

using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	/// <summary>
	/// Display object on the isometric map. It keeps the logical position and heading apart from
	/// the Unity transform, caches its sizes, and tells listeners after every position or heading
	/// change.
	/// </summary>
	public abstract class TileObjectDisplayObjectBase : MonoBehaviour, ButterflyBody
	{
		/// <summary>
		/// The adapter.
		/// </summary>
		private ViewportTransform isometricTransform = Life.Unity.Application.UnityConfig.IsometricTransform;
		
		/// <summary>
		/// The is alive.
		/// </summary>
		protected bool Alive = true;
		
		/// <summary>
		/// Transform position changed event.
		/// </summary>
		private Action<ButterflyBody> changed;
		
		/// <summary>
		/// The bounds size of the body.
		/// </summary>
		private ClientConfig? cachedBounds = null;
		
		/// <summary>
		/// The logic bounds size.
		/// </summary>
		private ClientConfig? cachedSize = null;
		
		/// <summary>
		/// The facing.
		/// </summary>
		private byte facing = 0;
		
		/// <summary>
		/// The model.
		/// </summary>
		private MapItem model = null;
		
		/// <summary>
		/// The controller.
		/// </summary>
		private LevelInfo controller = null;
		
		/// <summary>
		/// The position.
		/// </summary>
		private ClientConfig position;
		
		/// <summary>
		/// The heading.
		/// </summary>
		private float heading;
		
		/// <summary>
		/// The container.
		/// </summary>
		private IAnimationSink container = null;

		/// <summary>
		/// Adds the transform position changed listener.
		/// </summary>
		/// <param name="listener">Listener.</param>
		public void AddChanged(Action<ButterflyBody> listener)
		{
			this.changed += listener;
		}
		
		/// <summary>
		/// Removes the transform position changed listener.
		/// </summary>
		/// <param name="listener">Listener.</param>
		public void RemoveChanged(Action<ButterflyBody> listener)
		{
			this.changed -= listener;
		}
		
		/// <summary>
		/// Gets the model.
		/// </summary>
		/// <returns>The model.</returns>
		public MapItem GetModel()
		{
			return this.model;
		}

		/// <summary>
		/// Sets the model.
		/// </summary>
		/// <param name="value">Model.</param>
		public void SetModel(MapItem value)
		{
			this.model = value;
		}
		
		/// <summary>
		/// Gets the controller.
		/// </summary>
		/// <returns>The controller.</returns>
		public LevelInfo GetController()
		{
			return this.controller;
		}

		/// <summary>
		/// Sets the controller.
		/// </summary>
		/// <param name="value">Controller.</param>
		public void SetController(LevelInfo value)
		{
			this.controller = value;
		}
		
		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <returns>The position.</returns>
		public ClientConfig GetPosition()
		{
			return this.position;
		}

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="value">Position.</param>
		private void SetPosition(ClientConfig value)
		{
			this.position = value;
		}
		
		/// <summary>
		/// Gets the heading.
		/// </summary>
		/// <returns>The heading.</returns>
		public float GetHeading()
		{
			return this.heading;
		}

		/// <summary>
		/// Sets the heading.
		/// </summary>
		/// <param name="value">Heading.</param>
		private void SetHeading(float value)
		{
			this.heading = value;
		}
		
		/// <summary>
		/// Bounds the size of the body.
		/// </summary>
		/// <returns>The body.</returns>
		public ClientConfig GetBounds()
		{
			if(!this.cachedBounds.HasValue)
			{
				// The result is cached on the first call, so later renderer changes are not seen.
				// With no renderer, Zero is cached.
				Renderer innerMostRenderer = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<Renderer>(this.GetTransform().gameObject, true).FirstOrDefault();
				if(null != innerMostRenderer)
				{
					// Height runs from the renderer's pivot to the top of its bounds. Example:
					// size.y 2, min.y 0.5, pivot y 1 gives 2 + (0.5 - 1) = 1.5.
					this.cachedBounds = new ClientConfig(innerMostRenderer.bounds.size.x, innerMostRenderer.bounds.size.y + (innerMostRenderer.bounds.min.y - innerMostRenderer.transform.position.y), innerMostRenderer.bounds.size.z);
				}
				else
				{
					this.cachedBounds = ClientConfig.Zero;
				}
			}
			
			return this.cachedBounds.Value;
		}
		
		/// <summary>
		/// Bounds the size of the logic.
		/// </summary>
		/// <returns>The logic.</returns>
		public ClientConfig GetSize()
		{
			if(!this.cachedSize.HasValue)
			{
				// If the model is still null on the first call, Zero is cached and a later
				// SetModel does not change it. Set the model before asking for the size.
				if(null != this.GetModel())
				{
					this.cachedSize = new ClientConfig((float)this.GetModel().GetFootprint().LeftExtent, (float)this.GetModel().GetFootprint().Gap, (float)this.GetModel().GetFootprint().RightExtent);
				}
				else
				{
					this.cachedSize = ClientConfig.Zero;
				}
			}
			
			return this.cachedSize.Value;
		}
		
		/// <summary>
		/// Gets the container.
		/// </summary>
		public IAnimationSink GetContainer()
		{
			return this.container;
		}
		
		/// <summary>
		/// Sets the container.
		/// </summary>
		/// <param name="refer">Container.</param>
		private void SetContainer(IAnimationSink refer)
		{
			this.container = refer;
		}
		
		/// <summary>
		/// Gets the transform.
		/// </summary>
		/// <returns>The transform.</returns>
		public Transform GetTransform()
		{
			return this.transform;
		}
		
		/// <summary>
		/// Set the position of the specified pos.
		/// </summary>
		/// <param name="pos">Position.</param>
		public virtual void ApplyPosition(ClientConfig pos)
		{
			// The logical position is stored unchanged. Only x and y come from the inverse
			// isometric mapping.
			this.SetPosition(pos);
			Vector3 mappedPosition = Life.Unity.Utility.UnityConversionHelper.CommonToUnity(this.isometricTransform.InverseTransform(pos));
			
			Vector3 position = this.transform.position;
			position.x = mappedPosition.x;
			position.y = mappedPosition.y;
			// Depth comes from the container, not from the logical z, and is 0 while no container
			// is attached.
			position.z = this.GetDepth();
			this.transform.position = position;

			// Listeners are told only after the transform has moved.
			if(null != this.changed)
			{
				this.changed(this);
			}
		}

		/// <summary>
		/// Sets the rotation.
		/// </summary>
		/// <param name="angle">Angle, in rad.</param>
		public virtual void ApplyHeading(float angle)
		{
			this.SetHeading(angle);
			byte rotation = ToFacingIndex(angle);
			// The flip only happens when the facing index changes. Each flip mirrors the
			// children's local z again, so flipping twice restores them, and repeated calls with
			// the same facing do not mirror twice.
			if(rotation != this.facing)
			{
				this.facing = rotation;
				this.transform.localRotation = Quaternion.Euler(0, (0 == rotation) ? 0.0f : 180, 0);
				foreach(Transform component in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<Transform>(this, true))
				{
					if(this.transform != component)
					{
						// Negating child z along with the 180 degree turn keeps the children's
						// front-to-back order consistent with the new facing.
						component.localPosition = new Vector3(component.localPosition.x, component.localPosition.y, component.localPosition.z * -1);
					}
				}
			}
			
			// Nested tile objects get the same heading. Listeners are notified even when the
			// facing did not change.
			foreach(LifeViewMonoBehaviour.TileObjectDisplayObjectBase component in Life.Unity.Utility.UnityComponentHelper.FindComponentsInChilds<LifeViewMonoBehaviour.TileObjectDisplayObjectBase>(this, true))
			{
				component.ApplyHeading(angle);
			}
			
			if(null != this.changed)
			{
				this.changed(this);
			}
		}

		/// <summary>
		/// Attaches this instance to the specified container.
		/// </summary>
		/// <param name="follower">Container.</param>
		public virtual void AttachToContainer(IAnimationSink follower)
		{
			// The old container is always unbound first, so the object is never bound to two
			// containers.
			if(null != this.GetContainer())
			{
				this.GetContainer().Unbind(this);
				this.SetContainer(null);
			}
			
			if(null != follower)
			{
				this.SetContainer(follower);
				this.GetContainer().Bind(this);
				// Depth depends on the container, so it is measured again right after binding.
				this.UpdateDepth();
			}
		}
		
		/// <summary>
		/// Towards the unit.
		/// </summary>
		/// <returns>The unit.</returns>
		/// <param name="angle">Angle.</param>
		public static byte ToFacingIndex(float angle)
		{
			// Radians to degrees, rounded half up. Facing is 1 for 23..67 and 223..337 degrees,
			// otherwise 0. Example: 0.785 rad gives 45, so 1. 0 and pi/2 (90) give 0. Angles are
			// not wrapped, so -45 degrees gives 0.
			int degree = (int)Math.Floor(57.29578F * angle + 0.5F);
			return (byte)(((degree > 22 && degree < 68) || (degree > 222 && degree < 338)) ? 1 : 0);
		}
		
		/// <summary>
		/// Angle the unit.
		/// </summary>
		/// <returns>The unit.</returns>
		/// <param name="value">Facing index.</param>
		public static float FacingToHeading(byte value)
		{
			if(0 != value)
			{
				// Returns 45 degrees for any nonzero index; ToFacingIndex maps that back to 1.
				return 45 * Mathf.Deg2Rad;
			}
			return 0;
		}
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public virtual void Remove4()
		{
			// The flag is cleared first. Unity's Destroy only removes the object at frame end, so
			// IsAlive lets callers spot a removed object within the same frame.
			this.Alive = false;
			if(null != this.GetContainer())
			{
				this.GetContainer().Unbind(this);
			}
			
			UnityEngine.Object.Destroy(this.gameObject);
		}
		
		/// <summary>
		/// Alive this instance.
		/// </summary>
		/// <returns><c>true</c>, if alive, <c>false</c> otherwise.</returns>
		public bool IsAlive()
		{
			return this.Alive;
		}

		/// <summary>
		/// Gets the depth from the container.
		/// </summary>
		/// <returns>The depth.</returns>
		private float GetDepth()
		{
			if(null != this.GetContainer())
			{
				return this.GetContainer().Measure(this);
			}
			return 0.0f;
		}
		
		/// <summary>
		/// Updates the depth.
		/// </summary>
		private void UpdateDepth()
		{
			Vector3 position = this.transform.position;
			position.z = this.GetContainer().Measure(this);
			this.transform.position = position;
		}

		/// <summary>
		/// Finds the child transforms whose sprite carries the specified tag.
		/// </summary>
		/// <returns>The matching transforms.</returns>
		/// <param name="tag">Tag.</param>
		public IEnumerable<Transform> FindChildrenByTag(string tag)
		{
			// A child matches when its name starts with the asset file name of a controller sprite
			// carrying the tag. The controller must already be set.
			return Life.Unity.Utility.UnityComponentHelper.FindComponentsInChilds<Transform>(this, true).Where(transform => this.GetController().Sprites.Any(sprite => null != sprite.Tags && transform.name.StartsWith(System.IO.Path.GetFileName(sprite.Asset)) && sprite.Tags.Any(name => string.Equals(name, tag))));
		}

		#region ButterflyBody

		ClientConfig ButterflyBody.A() { return this.GetPosition(); }
		void ButterflyBody.A(ClientConfig position) { this.ApplyPosition(position); }
		void ButterflyBody.A(float heading) { this.ApplyHeading(heading); }
		void ButterflyBody.A(IAnimationSink sink) { this.AttachToContainer(sink); }
		void ButterflyBody.A(Action<ButterflyBody> listener) { this.AddChanged(listener); }
		void ButterflyBody.a(Action<ButterflyBody> listener) { this.RemoveChanged(listener); }
		ClientConfig ButterflyBody.B() { return this.GetBounds(); }
		ClientConfig ButterflyBody.b() { return this.GetSize(); }
		Transform ButterflyBody.C() { return this.GetTransform(); }
		IAnimationSink ButterflyBody.c() { return this.GetContainer(); }
		bool ButterflyBody.D() { return this.IsAlive(); }
		void ButterflyBody.d() { this.Remove4(); }

		#endregion
	}
}
