/*
 * Defines Unity component base classes nested in one partial class, covering UI binding, ambient
 * scene animation, sprite sizing and true/false conditions. BridgePollDataBase copies a toggle
 * index and an input text into a bound poll feedback object. The butterfly, cloud and NPC
 * components animate scale, position, alpha and visibility from time, Perlin noise, random ranges
 * and the main camera's orthographic size. The three condition classes decide their value once
 * preloading completes. TutorialConditionBase reads static id buffers and section flags that
 * callers must fill through its internal static methods before Update runs, and the static
 * GetPreloader resets all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Reflection;

using Life;
using Life.Unity.Application;
using Life.Unity.Utility;

#pragma warning disable 0109 // silence warnings for specialized "new" identifiers

public partial class ApplicationViewMonoBehaviour
{
	#region MonoBehaviours



	/// <summary>
	/// Abstract base that keeps a bound PollFeedbackData in step with a designer-assigned toggle
	/// group and text input.
	/// </summary>
	public abstract class BridgePollDataBase : MonoBehaviour
	{
		/* designer injected */
		public LifeViewMonoBehaviour.WidgetToggleGroupBase PollToggle;

		/* designer injected */
		public UIInput FeedbackLabel;

		/// <summary>
		/// Stays null until BindFeedbackTarget runs, and every handler checks it, so UI events
		/// raised before binding are ignored.
		/// </summary>
		private Features.PollFeedbackData feedbackTarget;

		#region MonoBehaviour message handling.

		/// <summary>
		/// Subscribes to both UI sources once, so a rebind needs no new subscription. Both designer
		/// fields must be assigned or Awake throws.
		/// </summary>
		private void Awake()
		{
			this.PollToggle.StateChangeEvent += new Action<String, Int32>(this.OnToggleStateChanged);

			this.FeedbackLabel.onValidate += new UIInput.OnValidate(this.OnValidateInput);
		}

		#endregion MonoBehaviour message handling.

		public void BindFeedbackTarget(Features.PollFeedbackData o)
		{
			// Copies the current label text and selected index into the new target at once, so it
			// matches the UI before any change event arrives.
			this.feedbackTarget = o;
			this.feedbackTarget.UpdateTitle(this.FeedbackLabel.label.text);
			this.feedbackTarget.UpdateId(this.PollToggle.GetSelectedIndex());
		}

		private void OnToggleStateChanged(String o, Int32 p)
		{
			if (null != this.feedbackTarget)
			{
				// Only the second argument, the new index, is forwarded. The string argument is
				// ignored.
				this.feedbackTarget.UpdateId(p);
			}
		}

		#region auto-generated event handlers

		[ObfuscationAttribute(Exclude = true)]
		public void HandleFeedbackValueChanged()
		{ 
			if (null != this.feedbackTarget)
			{
				// Reads the value from UIInput.current, the input raising the current change
				// event, not from FeedbackLabel.
				this.feedbackTarget.UpdateTitle(UIInput.current.value);
			}
		}

		/// <summary>
		/// Forwards the text argument as the title on each validated character.
		/// </summary>
		private Char OnValidateInput(String o, Int32 p, Char q)
		{
			if (null != this.feedbackTarget)
			{
				this.feedbackTarget.UpdateTitle(o);
			}

			// Returns the candidate character unchanged, so no typed character is rejected.
			return q;
		}

		#endregion // auto-generated event handlers

	}


	/// <summary>
	/// Abstract base that flaps a butterfly sprite by scaling it on X and jitters its body with two
	/// layers of Perlin noise each frame. It keeps a second body in the same parent in line with
	/// it.
	/// </summary>
	public abstract class EnvironmentButterflyBehaviourBase : MonoBehaviour
	{
		/* designer injected */
		public float animationWingSpeed = 30.0f;

		/* designer injected */
		public float positionNoiseSpeed = 1.0f;

		/* designer injected */
		public float positionNoiseSize = 0.1f;

		/* designer injected */
		public float overallPositionNoiseSpeed = 1.0f;

		/* designer injected */
		public float overallPositionNoiseSize = 0.1f;

		/// <summary>
		/// Only set when this GameObject has a ButterflyBody. Update does nothing without it.
		/// </summary>
		private Game2.ButterflyBody butterfly;
		/// <summary>
		/// Taken from the ButterflyBody components under the parent, including inactive ones, by a
		/// predicate that excludes this object's own body.
		/// </summary>
		private Game2.ButterflyBody otherButterfly;
		private float noiseOffset;

		#region MonoBehaviour message handling.

		private void Awake()
		{
			// The as cast leaves butterfly null when no such component exists, which skips the
			// rest of this setup.
			this.butterfly = base.GetComponent(typeof(Game2.ButterflyBody)) as Game2.ButterflyBody;

			Component displayObjectComponent = this.butterfly as Component;
			if (null != displayObjectComponent)
			{
				var displayObjectShadowComponents = base.transform.parent.GetComponentsInChildren(typeof(Game2.ButterflyBody), true);
				this.otherButterfly = Algorithms.Enumerables.b(displayObjectShadowComponents, (o => o != displayObjectComponent)) as Game2.ButterflyBody;

				this.otherButterfly.C().localScale = Vector3.one * this.baseScale;
			}

			// A random row offset in 0..128, so butterflies sample different Perlin noise and do
			// not move in sync.
			this.noiseOffset = UnityEngine.Random.value * 128.0f;

			base.transform.localScale = UnityEngine.Vector3.one * this.baseScale;
		}



		private void Update()
		{
			// Without a body there is nothing to move, so the frame is skipped.
			if (null == this.butterfly)
			{
				return;
			}

			if (UnityEngine.Input.GetKeyUp(KeyCode.Space))
			{
				// Releasing Space passes the body a new ClientConfig built from a random first
				// value in 0..35, 1.5 as the second, and a random third value in -35..-5.
				this.butterfly.A(new Common2.ClientConfig(UnityEngine.Random.Range(0.0f, 35.0f), 1.5f, -UnityEngine.Random.Range(5.0f, 35.0f)));
			}

			// X scale follows sin(time * animationWingSpeed) * 0.4 + 0.6, so it swings between 0.2
			// and 1.0 to mimic wing beats. Y and Z stay at baseScale.
			this.gameObject.transform.localScale = new Vector3((Mathf.Sin(UnityEngine.Time.time * this.animationWingSpeed) * 0.4f) + 0.6f, this.baseScale, this.baseScale);

			var position = this.butterfly.A();

			// INFO: Apply overall zoom-independend noise.
			float overallNoisePositionX = ((Mathf.PerlinNoise(UnityEngine.Time.time * this.overallPositionNoiseSpeed, this.noiseOffset) * 2.15f - 1.0f) * this.overallPositionNoiseSize);
			// The +128 shift in time makes the Z sample come from a different part of the noise
			// than X. A Perlin value of 0.5 gives (0.5 * 2.15 - 1) * 0.1 = 0.075 * 0.1 = 0.0075.
			float overallNoisePositionZ = ((Mathf.PerlinNoise(UnityEngine.Time.time * this.overallPositionNoiseSpeed + 128.0f, this.noiseOffset) * 2.15f - 1.0f) * this.overallPositionNoiseSize);

			// INFO: Apply local zoom-independend noise.
			float noisePositionX = ((Mathf.PerlinNoise(UnityEngine.Time.time * this.positionNoiseSpeed, this.noiseOffset) * 2.15f - 1.0f) * this.positionNoiseSize);
			// Same mapping as the overall noise but with its own speed and size. Both offsets are
			// added together below.
			float noisePositionZ = ((Mathf.PerlinNoise(UnityEngine.Time.time * this.positionNoiseSpeed + 128.0f, this.noiseOffset) * 2.15f - 1.0f) * this.positionNoiseSize);

			// The second component read into position passes through unchanged. Only the first and
			// third get the two noise offsets.
			this.butterfly.A(new Common2.ClientConfig(position.A() + overallNoisePositionX + noisePositionX, position.a(), position.B() + overallNoisePositionZ + noisePositionZ));
			// The other body receives the first and third values read back from this body, with
			// 0.0f as the second.
			this.otherButterfly.A(new Common2.ClientConfig(this.butterfly.A().A(), 0.0f, this.butterfly.A().B()));

			// Z rotation is PerlinNoise * 2 - 1, which gives a wobble of roughly plus or minus one
			// degree at half speed.
			base.transform.localRotation = UnityEngine.Quaternion.Euler(0.0f, 
			                                                            0.0f, 
			                                                            (Mathf.PerlinNoise(UnityEngine.Time.time * 0.5f, this.noiseOffset) * 2.0f - 1.0f));
		}

		#endregion MonoBehaviour message handling.

		/// <summary>
		/// A field initializer, so it is already 0.6 when Awake applies it to both transforms.
		/// </summary>
		float baseScale = 0.6f;
	}


	/// <summary>
	/// Abstract base for a drifting cloud with a shadow mesh. Spawn order sets its scale, speed and
	/// start position, and the camera zoom sets its alpha.
	/// </summary>
	public abstract class EnvironmentCloudBehaviourBase : MonoBehaviour
	{
		public Vector2 RandomMoveSpeed;
		public Vector2 RandomScale;
		public float ShadowAlpha;
		public float CloudsMaxAlpha;
		public float CloudsMinAlpha;

		/// <summary>
		/// x and y are the smaller and larger orthographic sizes between which cloud alpha blends
		/// from CloudsMaxAlpha to CloudsMinAlpha.
		/// </summary>
		public Vector2 CameraSizeRange;
		public Vector2 PositionMin;
		public Vector2 PositionMax;

		public LifeViewMonoBehaviour.TileObjectDisplayObjectBase DisplayObjectCloud;
		public LifeViewMonoBehaviour.TileObjectDisplayObjectBase DisplayObjectShadow;

		/// <summary>
		/// Static and shared by every cloud, and lowered again when a started cloud is destroyed,
		/// so spawn order alone sets each cloud's scale, speed and start position.
		/// </summary>
		private static int spawnCounter;
		/// <summary>
		/// Units per second along world X, fixed in Start.
		/// </summary>
		private float moveSpeed;
		/// <summary>
		/// The camera size at the last alpha update, so alpha is only recomputed after a real zoom
		/// change.
		/// </summary>
		private float lastCameraSize;
		private Mesh cloudMesh;
		private Mesh shadowMesh;

		#region MonoBehaviour message handling.

		private void Start()
		{
			// MeshFilter.mesh gives this object its own mesh instance, so alpha edits here do not
			// affect other clouds that share the asset.
			this.cloudMesh = DisplayObjectCloud.GetComponent<MeshFilter>().mesh;
			this.shadowMesh = DisplayObjectShadow.GetComponent<MeshFilter>().mesh;

			var colors = this.shadowMesh.colors32;
			for (int i = 0; i < colors.Length; ++i)
			{
				var color = colors[i];
				// ShadowAlpha is taken as 0..1 and truncated to a byte. For example, 0.5 gives
				// 127.
				color.a = (byte)(this.ShadowAlpha * 255);
				colors[i] = color;
			}
			this.shadowMesh.colors32 = colors;

			// The shared counter divided by 2. Counters 0, 1 and 2 give 0, 0.5 and 1, and higher
			// counters give values above 1.
			float relativeInstanceCounter = (float)EnvironmentCloudBehaviourBase.spawnCounter / (float)(1 + 1);

			// Linear blend of RandomScale.x to RandomScale.y by that factor. For example, (1, 3)
			// at 0.5 gives scale 2.
			float scale = this.RandomScale.x + (this.RandomScale.y - this.RandomScale.x) * relativeInstanceCounter;
			this.transform.localScale = new Vector3(scale, scale, scale);

			this.moveSpeed = this.RandomMoveSpeed.x + ((this.RandomMoveSpeed.y - this.RandomMoveSpeed.x) * relativeInstanceCounter);

			this.lastCameraSize = UnityEngine.Camera.main.orthographicSize;

			this.ApplyCloudAlpha();

			Vector3 position = Vector3.zero;
			// Curved placement. At factor 0.5, X is min + range * 0.7 * 0.379 ≈ min + 0.265 *
			// range, and Y is min + range * 0.435. Z stays 0.
			position.x = this.PositionMin.x + ((this.PositionMax.x - this.PositionMin.x) * 0.7f * Mathf.Pow(relativeInstanceCounter, 1.4f));
			position.y = this.PositionMin.y + ((this.PositionMax.y - this.PositionMin.y) * Mathf.Pow(relativeInstanceCounter, 1.2f));

			this.transform.position = position;

			// Incremented only after use, so the first cloud gets factor 0.
			EnvironmentCloudBehaviourBase.spawnCounter = (EnvironmentCloudBehaviourBase.spawnCounter + 1);
		}

		private void OnDestroy()
		{
			// cloudMesh is only set once Start has run, so a cloud destroyed before starting does
			// not lower the counter.
			if (null != this.cloudMesh)
			{
				EnvironmentCloudBehaviourBase.spawnCounter = (EnvironmentCloudBehaviourBase.spawnCounter - 1);
			}
		}



		private void Update()
		{
			// Slowy moving clouds
			this.transform.position = this.transform.position + (UnityEngine.Vector3.right * this.moveSpeed) * UnityEngine.Time.deltaTime;

			// Wraps a cloud that has passed PositionMax.x back to PositionMin.x, keeping its Y and
			// Z.
			if (this.PositionMax.x < this.transform.position.x)
			{
				this.transform.position = new Vector3(this.PositionMin.x, this.transform.position.y, this.transform.position.z);		
			}

			// Colors are rewritten only after the camera size moves more than 0.1, not on every
			// frame.
			if (0.1f < Mathf.Abs(this.lastCameraSize - UnityEngine.Camera.main.orthographicSize))
			{
				this.lastCameraSize = UnityEngine.Camera.main.orthographicSize;

				this.ApplyCloudAlpha();
			}

		}

		private void ApplyCloudAlpha()
		{
			float cameraSizeDiff = this.CameraSizeRange.y - this.CameraSizeRange.x;

			// Maps the camera size to 0..1. With range (5, 15) and size 10, clamp(5, 0, 10) / 10 =
			// 0.5. At size 15 or more it gives 0, and at size 5 or less it gives 1.
			float cloudsAlpha = Mathf.Clamp(this.CameraSizeRange.y - UnityEngine.Camera.main.orthographicSize,
			                                0.0f,
			                                cameraSizeDiff) / cameraSizeDiff;
			// 0 selects CloudsMinAlpha and 1 selects CloudsMaxAlpha, so zooming in makes clouds
			// more opaque.
			cloudsAlpha = Mathf.Lerp(this.CloudsMinAlpha, this.CloudsMaxAlpha, cloudsAlpha);

			var colors = this.cloudMesh.colors32;
			for (int i = 0; i < colors.Length; ++i)
			{
				var color = colors[i];
				color.a = (byte)(cloudsAlpha * 255);
				colors[i] = color;
			}
			this.cloudMesh.colors32 = colors;

		}
		#endregion MonoBehaviour message handling.
	}


	/// <summary>
	/// Shows and hides an NPC sprite forever by scaling it between one and zero for random
	/// durations.
	/// </summary>
	public class SpriteNpcStoryBehaviour : MonoBehaviour
	{
		public float VisibleTimeMin;
		public float VisibleTimeMax;
		public float InvisibleTimeMin;
		public float InvisibleTimeMax;

		private UnityEngine.Animation npcAnimation;

		#region MonoBehaviour message handling.

		private void Start()
		{
			// The first Animation found on this object or its children. VisibleRoutine uses it
			// without a null check.
			this.npcAnimation = this.GetComponentInChildren<UnityEngine.Animation>();

			// Only one chain runs, because each routine starts the next one just before it ends.
			this.StartCoroutine(this.VisibleRoutine());
		}

		IEnumerator VisibleRoutine()
		{
			this.transform.localScale = Vector3.one;

			// Rewinds and replays the default clip only when it has stopped, so a running
			// animation is not restarted on each show.
			if (!this.npcAnimation.isPlaying)
			{
				this.npcAnimation.Rewind();
				this.npcAnimation.Play(this.npcAnimation.clip.name);
			}

			yield return new WaitForSeconds(UnityEngine.Random.Range(this.VisibleTimeMin, this.VisibleTimeMax));

			this.StartCoroutine(this.InvisibleRoutine());
		}

		IEnumerator InvisibleRoutine()
		{
			// Hiding is done by zero scale, not by deactivating, so the GameObject stays active
			// and the coroutine chain keeps running.
			this.transform.localScale = UnityEngine.Vector3.zero;

			yield return new WaitForSeconds(UnityEngine.Random.Range(this.InvisibleTimeMin, this.InvisibleTimeMax));

			this.StartCoroutine(this.VisibleRoutine());
		}
		#endregion MonoBehaviour message handling.
	}


	/// <summary>
	/// Texture widget whose pixel-perfect size is scaled by a factor taken from the graphics
	/// quality setting.
	/// </summary>
	public class SpriteUIAdvancedTextureBase : UIAdvancedTexture
	{
		[ObfuscationAttribute(Exclude = true)]
		public override void MakePixelPerfect()
		{
			// INFO: Need to reset the reference sprite, so that the size cannot be altered through the factory method
			this.ReferenceSprite = null;

			base.MakePixelPerfect();

			if (null != this.mainTexture)
			{
				// The factor is 40 divided by the quality value. A quality of 40 keeps the
				// texture's pixel size, and 80 halves it.
				float quality = 40.0f / Life.Unity.Application.UnityConfig.GetGraphicQuality();

				// The products are truncated to whole pixels by the Int32 cast.
				this.width = (Int32)((float)this.mainTexture.width * quality);
				this.height = (Int32)((float)this.mainTexture.height * quality);
			}
		}

	}


	/// <summary>
	/// Condition that sets its value from which platform service the facade has registered.
	/// </summary>
	public abstract class ConditionMediatorBase : LifeViewMonoBehaviour.ConditionBase
	{
		[Serializable]
		public enum ConditionType
		{
			Registered = 0,
			Unregistered 
		}



		[Serializable]
		public enum MediatorType
		{
			None = 0,
			Facebook,
			PixtelSmsPayment,
			Softgames
		}



		/// <summary>
		/// With the defaults Registered and None, isCondition stays false, so an unconfigured
		/// component always ends in SetValueFalse. Unregistered with None always ends in
		/// SetValueTrue.
		/// </summary>
		public ConditionMediatorBase.ConditionType Condition = ConditionMediatorBase.ConditionType.Registered;

		public ConditionMediatorBase.MediatorType Mediator = ConditionMediatorBase.MediatorType.None;


		#region MonoBehaviour message handling.

		protected override void HandlePreloadComplete(System.Object o, System.EventArgs p)
		{
			Boolean isCondition = false;

			// None leaves isCondition false and Facebook always sets it true. Registered passes
			// when the check is true, Unregistered when it is false. A pass calls
			// SetValueTrue, anything else calls SetValueFalse.
			switch (this.Mediator)
			{
				case MediatorType.Facebook:
					isCondition = true;
					break;
				case MediatorType.PixtelSmsPayment:
					// Checks the facade with Has for the matching feature type. The result is
					// decided only once, when preloading completes.
					isCondition = this.GetPreloader().GetFacade().A().Has<Features.PixtelSmsPaymentController>();
					break;
				case MediatorType.Softgames:
					isCondition = this.GetPreloader().GetFacade().A().Has<Features.AndroidIdProvider>();
					break;

			}

			if (((ConditionMediatorBase.ConditionType.Registered == this.Condition) && (true == isCondition)) ||
			    ((ConditionMediatorBase.ConditionType.Unregistered == this.Condition) && (false == isCondition)))
			{
				this.SetValueTrue();
			}
			else
			{
				this.SetValueFalse();
			}
		}

		#endregion MonoBehaviour message handling.

	}



	/// <summary>
	/// Placeholder condition that, for a shop dialogue showing a bonus offer with a cost, fills a
	/// placeholder with the description of a fixed locked item.
	/// </summary>
	public abstract class ConditionShopLockedBase : LifeViewMonoBehaviour.ConditionPlaceholderBase
	{
		public enum ConditionSection
		{
			Undefined = 0,
			Category,
			Offer,
		}


		/// <summary>
		/// The item whose description fills the placeholder, also matched against tag and path node
		/// ids below.
		/// </summary>
		private const UInt32 LockedItemId = 5620;
		/// <summary>
		/// Compared with each bonus offer's owner Id and used as the page handle.
		/// </summary>
		private const UInt32 ShopGroupId = 5655;


		/* designer injected */
		public ConditionShopLockedBase.ConditionSection Section = ConditionShopLockedBase.ConditionSection.Undefined;


		#region MonoBehaviour message handling.

		protected override void HandlePreloadComplete(System.Object o, System.EventArgs p)
		{
			var logicState = this.GetPreloader().GetFacade();

			Nodes.Unit categoryLogicState;
			if (ConditionSection.Category == this.Section)
			{
				// Category components look up the enclosing offer container dialogue. Offer and
				// Undefined both look up DialogueShopOfferBase.
				categoryLogicState = UnityGameObjectHelper.FindParentComponent<DialogueShopOfferContainerBase>(this.gameObject, true).GetContentItems();
			}
			else
			{
				categoryLogicState = UnityGameObjectHelper.FindParentComponent<DialogueShopOfferBase>(this.gameObject, true).GetContentItems();
			}

			if (null != categoryLogicState)
			{
				var logicBonusOffers = categoryLogicState.GetBonus().GetSecondaryNodes();
				// The predicate only matches an offer owned by ShopGroupId whose ComputeCost for
				// quantity 1 at factor 1.0 is positive.
				var logicBonusOffer = Algorithms.Enumerables.C(logicBonusOffers, (l => (ShopGroupId == l.GetOwner().Id) && (0 < l.ComputeCost((UInt16)1, 1.0f))));
				if (null != logicBonusOffer)
				{
					var logicCoomon = ((Configuration.TrackerBase)logicState).Context().Pages().GetByHandle(ShopGroupId);

					// Only hide locked bonus offer, if not received yet.
					if ((null == logicCoomon) || (0 >= logicCoomon.GetParent()))
					{
						// INFO: Determining the proxy, by the check data entry, which will equal the category id, in which the locked
						// content resides.
						var checkId = LockedItemId;

						Handlers.Block equipment = null;

						// ASSUMPTION: Only resources will be locked by accomplishment-independence condition.
						Boolean hasAccomplishment = Algorithms.Enumerables.a(((Configuration.TrackerBase)logicState).Context().Tags(), (entry => (entry.GetParent().Id == checkId) || Algorithms.Enumerables.a(entry.GetPathNodes(), (child => child.GetFootprint().Id == checkId))));

						// Only hide locked content, if no accomplishment required.
						if (!hasAccomplishment)
						{
							equipment = ((Configuration.TrackerBase)logicState).Store().Section13().Find(checkId);
							// Stores the item's description as a placeholder in the preloader's
							// property bag under the key from Text2.Messages2.aeE().
							this.GetPreloader().GetPropertyBag().SetValue(Text2.Messages2.aeE(), Core.PlaceholderExtensions.ToPlaceholder(equipment.Description, null));
						}
					}
				}
			}

			// Runs on every path, after the placeholder may have been set.
			base.HandlePreloadComplete(o, p);
		}

		#endregion MonoBehaviour message handling.

	}



	/// <summary>
	/// Tutorial highlight condition. Every instance reads the same static section flags and id
	/// buffers.
	/// </summary>
	public abstract class TutorialConditionBase : LifeViewMonoBehaviour.ConditionBase
	{
		public TutorialConditionBase.UISection Section;

		/// <summary>
		/// Static and shared by every instance. Filled by AddItemId and emptied by AddItemId(0) or
		/// GetPreloader.
		/// </summary>
		private static readonly Algorithms.ItemBuffer<UInt32> itemIds = new Algorithms.ItemBuffer<UInt32>();


		private static readonly Algorithms.ItemBuffer<UInt32> categoryIds = new Algorithms.ItemBuffer<UInt32>();


		/// <summary>
		/// A zero id clears the buffer instead of adding, so 0 can never be stored.
		/// </summary>
		internal static void AddCategoryId(UInt32 o)
		{
			if (o > 0)
			{
				TutorialConditionBase.categoryIds.Add(o);
			}
			else
			{
				TutorialConditionBase.categoryIds.Clear();
			}
		}



		internal static void AddItemId(UInt32 o)
		{
			if (o > 0)
			{
				TutorialConditionBase.itemIds.Add(o);
			}
			else
			{
				TutorialConditionBase.itemIds.Clear();
			}
		}



		/// <summary>
		/// Returns the buffer's Remove result for the id.
		/// </summary>
		internal static Boolean RemoveItemId(UInt32 o)
		{
			return TutorialConditionBase.itemIds.Remove(o);
		}



		/// <summary>
		/// Bit set of UISection values. Each section has its own single bit.
		/// </summary>
		private static Int32 sectionFlags = 0;

		internal static void AddSections(params UISection[] sections)
		{
			foreach (TutorialConditionBase.UISection section in sections)
			{
				// Hands each section's value to BitFlags.A with sectionFlags passed by ref.
				App.Core.BitFlags.A(ref TutorialConditionBase.sectionFlags, (Int32)section);
			}
		}



		internal static void RemoveSections(params UISection[] sections)
		{
			foreach (TutorialConditionBase.UISection section in sections)
			{
				App.Core.BitFlags.a(ref TutorialConditionBase.sectionFlags, (Int32)section);
			}
		}



		/// <summary>
		/// Static and hides the inherited GetPreloader. Calling it clears the flags and both id
		/// buffers through the zero-id path of the Add methods.
		/// </summary>
		internal static new void GetPreloader()
		{
			TutorialConditionBase.sectionFlags = 0;

			AddCategoryId(0);
			AddItemId(0);
		}



		#region MonoBehaviour message handling.

		protected override void HandlePreloadComplete(System.Object o, System.EventArgs p)
		{
			// The value is computed on preload completion and again on each later Update call.
			this.Update();
		}

		public void Update()
		{
			// The four HUD buttons are skipped entirely; neither value is set for them.
			if ((null != base.GetPreloader()) && (UISection.ShopHudButton != this.Section) && (UISection.QuestBookHudButton != this.Section) && (UISection.NewsHudButton != this.Section) && (UISection.MoveToolHudButton != this.Section))
			{
				// BitFlags.A gets the flags and this section's bit. Only when it returns true is
				// the switch reached; otherwise execution goes straight to SetValueFalse.
				if (App.Core.BitFlags.A(sectionFlags, (Int32)this.Section))
				{
					// A matching id calls SetValueTrue and returns. When there is no match,
					// execution falls through to SetValueFalse. A missing dialogue or missing
					// content returns with neither call.
					switch (this.Section)
					{
						case UISection.ShopPopupSubCategory:
						case UISection.ShopPopupCategory:
							{
								// Each case casts the preloader to the dialogue type it expects. A
								// different dialogue type counts as missing.
								var ui = base.GetPreloader() as DialogueShopCategoryContainerBase;
								if ((null == ui) || (null == ui.GetContentItems()))
								{
									return;
								}

								// Category sections match the content's own Id against
								// categoryIds, not itemIds.
								if (TutorialConditionBase.categoryIds.Contains(ui.GetContentItems().Id))
								{
									this.SetValueTrue();
									return;
								}
							}

							break;

						case UISection.ShopPopupOffer:
							{
								var ui = base.GetPreloader() as DialogueShopOfferContainerBase;
								if ((null == ui) || (null == ui.GetContentItems()))
								{
									return;
								}

								if (null == ui.GetContentItems().GetBonus().GetOwner())
								{
									return;
								}

								// Offer-based sections match the Id of the bonus owner.
								if (TutorialConditionBase.itemIds.Contains(ui.GetContentItems().GetBonus().GetOwner().Id))
								{
									this.SetValueTrue();
									return;
								}
							}

							break;

						case UISection.ShopPopupBuyButton:
						{
							var ui = base.GetPreloader() as DialogueShopOfferBase;
							if ((null == ui) || (null == ui.GetContentItems()))
							{
								return;
							}

							if (null == ui.GetContentItems().GetBonus().GetOwner())
							{
								return;
							}

							if (itemIds.Contains(ui.GetContentItems().GetBonus().GetOwner().Id))
							{
								this.SetValueTrue();
								return;
							}
						}

						break;

						case UISection.InfoPopupConstructionBoostButton:
						case UISection.InfoPopupProducingBoostButton:
						case UISection.InfoPopupUpgradeButton:
						{
							var ui = base.GetPreloader() as DialogueTileObjectBase;
							if ((null == ui) || (null == ui.GetContentItems()))
							{
								return;
							}

							// Tile object dialogues match the footprint Id of their content.
							if (itemIds.Contains(ui.GetContentItems().GetFootprint().Id))
							{
								this.SetValueTrue();
								return;
							}
						}

						break;

						case UISection.PromptOfferBuyButton:
						{
							var ui = base.GetPreloader() as LifeViewMonoBehaviour.DialoguePromptPurchaseBase;
							if ((null == ui) || (null == ui.GetContentItems()))
							{
								return;
							}

							if (null == ui.GetContentItems().GetBonus().GetOwner())
							{
								return;
							}

							if (itemIds.Contains(ui.GetContentItems().GetBonus().GetOwner().Id))
							{
								this.SetValueTrue();
								return;
							}
						}

						break;

						case UISection.PromptDestructButton:
						{
							var ui = base.GetPreloader() as LifeViewMonoBehaviour.DialoguePromptDestructingBase;
							if ((null == ui) || (null == ui.GetContentItems()))
							{
								return;
							}

							if (itemIds.Contains(ui.GetContentItems().GetFootprint().Id))
							{
								this.SetValueTrue();
								return;
							}
						}

						break;

						case UISection.PromptCertificateDeficiencyButton:
						
							// INFO: This will be always active, because it appears once when certificate deficiency detected.
							this.SetValueTrue();
							return;

						case UISection.QuestBookItem:
						{
							var ui = base.GetPreloader() as DialogueQuestContainerBase;
							if ((null == ui) || (null == ui.GetContentItems()))
							{
								return;
							}

							// Quest items match the Id of the content's container.
							if (itemIds.Contains(ui.GetContentItems().GetContainer().Id))
							{
								this.SetValueTrue();
								return;
							}
						}

						break;

						case UISection.CraftingPopupProduceButton:
							{
								var parentContent = base.GetPreloader() as LifeViewMonoBehaviour.DialogueOfferItemStatesContainerBase;
								if ((null == parentContent) || (null == parentContent.GetContentItems()))
								{
									return;
								}

								// Matches when any stored item id equals the Id of any child of
								// the content's bonus.
								if (Algorithms.Enumerables.a(itemIds, o => Algorithms.Enumerables.a(parentContent.GetContentItems().GetBonus().Children(), oo => oo.Id == o)))
								{
									this.SetValueTrue();
									return;
								}
							}

							break;
					}
				}

				// ASSUMPTION: It's better to (de-)activate them explicitly regardless of their visibility state, because technically we
				//				cannot determine if any of them are actually visible or not at any time until we'll have real state based 
				//				UI visibility controlling.
				this.SetValueFalse();
			}
		}

		/// <summary>
		/// Toggles the whole GameObject, unlike the value setters above.
		/// </summary>
		internal void SetVisible(Boolean o)
		{
			this.gameObject.SetActive(o);
		}

		#endregion MonoBehaviour message handling.

		/// <summary>
		/// Values are powers of two so sections can be combined in sectionFlags. None is 0 and
		/// matches no bit.
		/// </summary>
		[Serializable]
		public enum UISection
		{
			None = 0,

			ShopHudButton = 0x00000001,

			ShopPopupCategory = 0x00000002,

			ShopPopupOffer = 0x00000004,

			ShopPopupBuyButton = 0x00000008,

			InfoPopupConstructionBoostButton = 0x00000010,

			InfoPopupProducingBoostButton = 0x00000020,

			InfoPopupUpgradeButton = 0x00000040,

			PromptCertificateDeficiencyButton = 0x00000080,

			PromptOfferBuyButton = 0x00000100,

			QuestBookHudButton = 0x00000200,

			QuestBookItem = 0x00000400,

			PromptDestructButton = 0x00000800,


			ShopPopupSubCategory = 0x00001000,

			NewsHudButton = 0x00002000,

			CraftingPopupProduceButton = 0x00004000,

			MoveToolHudButton = 0x00008000,
		}
	}



	public abstract partial class DialogueAchievementItemBase : LifeViewMonoBehaviour.DialogueBase
	{
		/* designer injected */
		public LifeViewMonoBehaviour.DialoguePromptAmountContainerBase RewardPrefab = null;

		private GameObject achievementRoot = null;
		private UIProgressBar[] progressBars = null;
		private static Func<Sessions.RequirementNode, Boolean> hasRewardFilter;
		private static Func<Sessions.RequirementNode, Boolean> isRewardFilter;
		private static Func<Sessions.RequirementNode, Boolean> isCompletedFilter;
		private static Func<Handlers.MappedEntry, Int32> rewardCountSelector;

		#region MonoBehaviour message handling.

		/// <summary>
		/// Raises load started and load completed in a row right after the facade is assigned, so
		/// this dialogue loads nothing between them.
		/// </summary>
		public override void AssignFacade(App.Actions.ContactPresenter o)
		{
			base.AssignFacade(o);

			this.RaiseLoadStarted();
			this.RaiseLoadCompleted();
		}

		#endregion MonoBehaviour message handling.
	}

	#endregion // MonoBehaviours

}
