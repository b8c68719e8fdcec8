/*
 * Holds display and button behaviours nested in LifeViewMonoBehaviour: reward labels and pooled
 * sprites that fly along arcs, tween and animation restarts, a monster that alternates between
 * walking a random path and idling, particle systems paused off-camera, a bone-animation material
 * swap, and buttons that raise events once preloading finishes. Reward flights are run by
 * TrajectoryFlowIterator over the owner's rewardByTrajectory map. It waits Delay, starts every
 * trajectory, waits TriggerAutomaticDelay, then takes one entry every 0.2 seconds until the map is
 * empty. Monster state changes all go through SetState, which stops every coroutine before
 * starting the next routine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Algorithms;
using Common2;
using Game2;
using Life.Unity.Application;
using Life.Unity.Utility;
using Handlers;
using UnityEngine;
using Commands;
using App.Core;
using App.Actions;
using App.Threading;
using Configuration;
using Core;

public partial class LifeViewMonoBehaviour
{
	public abstract partial class RewardSpritesDisplayObjectBase : TileObjectDisplayObjectBase, IDialogueTriggers, IDataBindable, ISelectable
	{
		/// <summary>
		/// Seconds the flow iterator waits after starting all trajectories before it begins taking
		/// them out of the map one by one.
		/// </summary>
		public float TriggerAutomaticDelay = 3.0f;

		public Color32 TextColorDefault = Color.white;
		/// <summary>
		/// Label colors keyed by the parent entity id; an id with no entry makes UpdateLabel fall
		/// back to TextColorDefault.
		/// </summary>
		private readonly Dictionary<uint, Color32> colorByRewardType = new Dictionary<uint, Color32> ();

		private readonly List<TrajectoryBehaviourBase>	finishedTrajectories	=	new List<TrajectoryBehaviourBase>();
		/// <summary>
		/// Works as the pool of idle trajectories: DequeueTrajectory takes from the front and
		/// ReturnTrajectory appends to the back.
		/// </summary>
		private	List<TrajectoryBehaviourBase>			activeTrajectories		=	new List<TrajectoryBehaviourBase> ();
		/// <summary>
		/// Trajectories in flight mapped to their reward entry; the flow iterator starts every key,
		/// then removes the keys one at a time.
		/// </summary>
		private	Dictionary<TrajectoryBehaviourBase, MappedEntry.ParentLink>	rewardByTrajectory	=	new Dictionary<TrajectoryBehaviourBase, MappedEntry.ParentLink> ();
		private List<GameObject>						fadeSpritePool			=	new List<GameObject>(),
														activeFadeObjects		=	new List<GameObject>();
		private List<ParticleSystem>					hitEffectPool			=	new List<ParticleSystem>(), 
														activeHitEffects		=	new List<ParticleSystem>();

		/// <summary>
		/// True unless the parent entity id is 12, 14 or 17, so it is always the exact opposite of
		/// IsSpecialReward. Both casts assume the parent is a ModelEntity.
		/// </summary>
		private static bool IsRegularReward (MappedEntry.ParentLink entityTile)
		{
			return 12u != ((ModelEntity)entityTile.Parent).Id && 14u != ((ModelEntity)entityTile.Parent).Id && 17u != ((ModelEntity)entityTile.Parent).Id;
		}

		private static bool IsSpecialReward (MappedEntry.ParentLink entityTile)
		{
			return 12u == ((ModelEntity)entityTile.Parent).Id || 14u == ((ModelEntity)entityTile.Parent).Id || 17u == ((ModelEntity)entityTile.Parent).Id;
		}

		/// <summary>
		/// Builds the text as the offset, a space and the cached formatted message, all
		/// upper-cased; offset 5 with message "Coins" gives "5 COINS". If no UILabel is found
		/// anywhere under target, nothing is set.
		/// </summary>
		private void UpdateLabel (GameObject target, MappedEntry.ParentLink entityTile)
		{
			// Set text
			var 	strText		=	string.Format ("{0} {1}", entityTile.Offset, ((TrackerBase)dataProvider).Cache ().GetFormattedMessage (entityTile.Parent.Description, entityTile.Offset)).ToUpper ();
			UILabel	lblText		=	UnityGameObjectHelper.FindComponentRecursively<UILabel>	(target, true);
			if (null != lblText)
			{
				lblText.text		=	strText;
				if (this.colorByRewardType.ContainsKey (((ModelEntity)entityTile.Parent).Id))
				{
					lblText.color	=	this.colorByRewardType[((ModelEntity)entityTile.Parent).Id];
				} else
				{
					lblText.color	=	this.TextColorDefault;
				}
			}
		}

		/// <summary>
		/// Reuses the oldest pooled trajectory, or, when the pool is empty, creates a child copy of
		/// JumpSpritePrefab under the prefab's own parent and returns its TrajectoryBehaviourBase.
		/// </summary>
		private TrajectoryBehaviourBase DequeueTrajectory()
		{
			if (0 < activeTrajectories.Count)
			{
				TrajectoryBehaviourBase onh	=	activeTrajectories [0];
				activeTrajectories.RemoveAt (0);
				return onh;
			}
			return UnityGameObjectHelper.FindComponent<TrajectoryBehaviourBase>(UnityUIHelper.CreateChild(JumpSpritePrefab.transform.parent.gameObject, JumpSpritePrefab.gameObject, true), true);
		}
		private void ReturnTrajectory (TrajectoryBehaviourBase onh)
		{
			activeTrajectories.Add (onh);
		}
		/// <summary>
		/// Same pooling pattern as trajectories, but new objects are copies of FadeSpritePrefab,
		/// still placed under JumpSpritePrefab's parent.
		/// </summary>
		private GameObject DequeueFadeSprite()
		{
			if (0 < fadeSpritePool.Count)
			{
				GameObject		o		=	fadeSpritePool [0];
				fadeSpritePool.RemoveAt (0);
				return o;
			}
			return UnityUIHelper.CreateChild(JumpSpritePrefab.transform.parent.gameObject, FadeSpritePrefab, true);
		}
		private void ReturnFadeSprite (GameObject fadeSprite)
		{
			fadeSpritePool.Add (fadeSprite);
		}

		/// <summary>
		/// New effects are instantiated from HitPrefab and reparented to HitPrefab's parent so they
		/// share its space.
		/// </summary>
		private ParticleSystem DequeueHitEffect ()
		{
			if (0 < hitEffectPool.Count)
			{
				ParticleSystem o = hitEffectPool [0];
				hitEffectPool.RemoveAt (0);
				return o;
			}
			UnityEngine.ParticleSystem ps	=	UnityGameObjectHelper.FindComponent<ParticleSystem>(UnityEngine.Object.Instantiate (HitPrefab.gameObject) as GameObject, true);
			ps.transform.parent			=	HitPrefab.transform.parent;
			return ps;
		}
		/// <summary>
		/// Pooled effects are switched off before storage, so one taken back from the pool stays
		/// inactive until the caller activates it.
		/// </summary>
		private void ReturnHitEffect (ParticleSystem ps)
		{
			ps.gameObject.SetActive (false);
			hitEffectPool.Add (ps);
		}

		protected RewardSpritesDisplayObjectBase () : base ()
		{
		}

		/// <summary>
		/// The returned enumerator yields WaitForSeconds values, so it has to be run as a Unity
		/// coroutine; it starts in state 0.
		/// </summary>
		private IEnumerator CreateFadeRoutine ()
		{
			return new TrajectoryFlowIterator (0) { Owner = this };
		}

		/// <summary>
		/// Predicate holder that matches a trajectory whose transform is the stored selectedObject.
		/// </summary>
		internal sealed class TransformSelectionFilter
		{
			public Transform selectedObject;

			public TransformSelectionFilter ()
			{
			}

			public bool MatchesSelected (TrajectoryBehaviourBase onh)
			{
				return onh.transform == this.selectedObject;
			}
		}
		/// <summary>
		/// State machine moving 0, 1, 3, then 4 repeatedly. With two entries in the map it yields
		/// Delay, starts both, yields TriggerAutomaticDelay, removes the first and yields 0.2,
		/// removes the second and yields 0.2, then finds the map empty and ends.
		/// </summary>
		internal sealed class TrajectoryFlowIterator : IEnumerator<object>, IEnumerator, IDisposable
		{
			private object currentValue;
			private int stateIndex;
			public RewardSpritesDisplayObjectBase Owner;
			public TrajectoryBehaviourBase Trajectory;

			bool IEnumerator.MoveNext()
			{
				switch (this.stateIndex)
				{
					case 0:
						// Set to -1 while a step runs, so a call after the end, or any unknown
						// state, falls to default and returns false.
						this.stateIndex = -1;
						this.currentValue = new WaitForSeconds (Owner.Delay);
						this.stateIndex = 1;
						return true;
					case 1:
						this.stateIndex = -1;
						// Delayed message
						foreach (TrajectoryBehaviourBase targetBehaviour in Owner.rewardByTrajectory.Keys)
						{
							targetBehaviour.gameObject.SetActive (true);
							targetBehaviour.StartMovement ();
						}
						this.currentValue = new WaitForSeconds (Owner.TriggerAutomaticDelay);
						this.stateIndex = 3;
						return true;
					case 3:
					case 4:
						this.stateIndex = -1;
						// States 3 and 4 share one body: each pass handles a single entry, and the
						// loop ends only once the map is empty.
						if (0 < Owner.rewardByTrajectory.Count)
						{
							// The key chosen by Enumerables.c is activated and returned to the
							// pool. It is then removed from the map, which shrinks the map by one
							// each pass and lets the loop finish.
							Trajectory = Enumerables.c<TrajectoryBehaviourBase> (Owner.rewardByTrajectory.Keys);
							Owner.ActivateTrajectory (this.Trajectory);
							Owner.ReturnTrajectory (this.Trajectory);

							Owner.rewardByTrajectory.Remove (Trajectory);

							this.currentValue = new WaitForSeconds (0.2f);
							this.stateIndex = 4;
							return true;
						}
						return false;
					default:
						return false;
				}
			}

			object IEnumerator<object>.Current
			{
				[System.Diagnostics.DebuggerHiddenAttribute]
				get
				{
					return this.currentValue;
				}
			}
			[System.Diagnostics.DebuggerHiddenAttribute]
			void IEnumerator.Reset()
			{
				// Replaying the sequence needs a new iterator from CreateFadeRoutine, since Reset
				// is not supported.
				throw new NotSupportedException();
			}
			void IDisposable.Dispose()
			{
			}
			object IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHiddenAttribute]
				get
				{
					return this.currentValue;
				}
			}

			[System.Diagnostics.DebuggerHiddenAttribute]
			public TrajectoryFlowIterator (int initialState)
			{
				this.stateIndex = initialState;
			}
		}
	}

	public abstract class SpritesDisplayObjectDefaultBase : TileObjectDisplayObjectBase, IDataBindable, ISelectable
	{
		/// <summary>
		/// Restarts every UITweener forward from its start and rewinds and replays every Animation
		/// under this object; IDataBindable.A forwards here.
		/// </summary>
		public void GetPosition ()
		{
			foreach (UITweener animatedUiObject in UnityComponentHelper.FindComponentsRecursively<UITweener>(this, true))
			{
				animatedUiObject.ResetToBeginning ();
				animatedUiObject.Play (true);
			}
			foreach (Animation spriteAnimationObject in UnityComponentHelper.FindComponentsRecursively<Animation>(this, true))
			{
				spriteAnimationObject.Rewind ();
				spriteAnimationObject.Play ();
			}
		}

		public void GetHeading ()
		{
		}

		[System.Reflection.ObfuscationAttribute (Exclude = true)]
		public void OnSelected (Transform selectedObject)
		{
		}

		/// <summary>
		/// The explicit interface members only forward: A to GetPosition, a to the empty
		/// GetHeading, and B to GetBounds.
		/// </summary>
		void IDataBindable.A () { GetPosition (); }
		void IDataBindable.a () { GetHeading (); }
		void ISelectable.B () { GetBounds (); }

		/// <summary>
		/// Undoes GetPosition: stops every Animation, then resets every UITweener to its start
		/// without playing it.
		/// </summary>
		public void GetBounds ()
		{
			foreach (Animation spriteAnimationObject in UnityComponentHelper.FindComponentsRecursively<Animation>(this, true))
			{
				spriteAnimationObject.Stop ();
			}
			foreach (UITweener animatedUiObject in UnityComponentHelper.FindComponentsRecursively<UITweener>(this, true))
			{
				animatedUiObject.ResetToBeginning ();
			}
		}

		protected SpritesDisplayObjectDefaultBase () : base ()
		{
		}
	}

	public abstract class TileObjectMonsterDisplayObjectBase : TileObjectDisplayObjectBase
	{
		public enum State
		{
			NONE = 0,
			IDLE = 1,
			WALK = 2,
			FEED = 3,
		}

		public AnimationClip IdleAnimation;
		public AnimationClip IdleSecondaryAnimation;
		public AnimationClip WalkAnimation;
		public AnimationClip WalkSecondaryAnimation;
		public AnimationClip FeedAnimation;
		public AnimationClip FeedSecondaryAnimation;

		/// <summary>
		/// Path distance covered per second, in the units of Polyline.TotalLength.
		/// </summary>
		public float WalkSpeed;
		/// <summary>
		/// Only the x and z extents are read, as the half-size of the box around basePosition from
		/// which random path points are drawn.
		/// </summary>
		public Bounds Bounds;

		public float StateWalkDuration;
		public float StateIdleDuration;

		private State currentState = State.NONE;

		/// <summary>
		/// Captured in Start; every random path point is offset from here, so walks stay around the
		/// spawn spot and do not drift.
		/// </summary>
		private Vector3 basePosition;

		/// <summary>
		/// basePosition is recorded first because the walk path needs it. A state is picked only if
		/// none was set earlier: WALK when a walk clip exists, otherwise IDLE.
		/// </summary>
		private void Start ()
		{
			basePosition = transform.localPosition;

			if (State.NONE == currentState)
			{
				if (null != WalkAnimation)
				{
					SetState (State.WALK);
				} else
				{
					SetState (State.IDLE);
				}
			}
		}

		/// <summary>
		/// Stopping all coroutines first keeps an old idle or walk routine from calling SetState
		/// later. The old state's secondary blend is cleared before the new one starts. FEED runs
		/// no routine, so it lasts until the next SetState.
		/// </summary>
		public void SetState (State newState)
		{
			// finalize old state
			StopAllCoroutines ();
			switch (currentState)
			{
			case State.IDLE:
				EndIdle ();
				break;
			case State.WALK:
				EndWalk ();
				break;
			case State.FEED:
				EndFeed ();
				break;
			}
			// initialize new state
			currentState = newState;
			switch (newState)
			{
			case State.IDLE:
				// Idle always lasts a fixed 9 seconds here.
				StartCoroutine (IdleRoutine (9.0f));
				break;
			case State.WALK:
				StartCoroutine (WalkRoutine ());
				break;
			case State.FEED:
				BeginFeed ();
				break;
			}
		}

		/// <summary>
		/// Cross-fades over 0.3 s and blends the secondary clip to full weight at once. After the
		/// wait it walks only if a walk clip exists; otherwise the monster stays idle with no
		/// routine running.
		/// </summary>
		private IEnumerator IdleRoutine (float duration)
		{
			if (null != IdleAnimation)
			{
				animation.CrossFade (IdleAnimation.name, 0.3f);
			}
			if (null != IdleSecondaryAnimation)
			{
				animation.Blend (IdleSecondaryAnimation.name, 1.0f, 0.0f);
			}
			yield return new UnityEngine.WaitForSeconds (duration);
			if (null != WalkAnimation)
			{
				SetState (State.WALK);
			}
		}
		private void EndIdle ()
		{
			if (null != IdleSecondaryAnimation)
			{
				animation.Blend (IdleSecondaryAnimation.name, 0.0f, 0.0f);
			}
		}

		/// <summary>
		/// Each frame the offset grows by deltaTime times WalkSpeed and the position is read at
		/// offset / TotalLength along the polyline. When the offset reaches the total length, the
		/// monster switches to IDLE.
		/// </summary>
		private IEnumerator WalkRoutine ()
		{
			Vector3[]			targetPositionList	=	GenerateRandomPath (10.0f, 2f);
			List<ClientConfig>	targetPositions		=	new List<ClientConfig> (targetPositionList.Length);
			foreach (Vector3 tp in targetPositionList)
			{
				targetPositions.Add (UnityConversionHelper.UnityToCommon (tp));
			}
			Polyline	curveMap			=	new Polyline (targetPositions.ToArray ());

			float		currentOffset		=	0f;

			if (null != WalkAnimation)
			{
				animation.CrossFade (WalkAnimation.name, 0.3f);
			}
			if (null != WalkSecondaryAnimation)
			{
				animation.Blend (WalkSecondaryAnimation.name, 1.0f, 0.0f);
			}

			while (curveMap.TotalLength () > currentOffset)
			{
				Vector3 currentPosition	=	UnityConversionHelper.CommonToUnity (curveMap.PointAt (currentOffset / curveMap.TotalLength ()));
				// Vector from the new point back to the current one, sign-flipped when
				// GetHeading() is positive. The sign of its A() value sets localScale.x to 1 or
				// -1, which mirrors the sprite.
				ClientConfig moveDirection	=	UnityConversionHelper.UnityToCommon (transform.localPosition - currentPosition) * (GetHeading () > 0f ? -1f : 1f);
				transform.localScale	=	new Vector3 (0.0f < moveDirection.A () ? 1.0f : -1.0f, 1.0f, 1.0f);
				// Keeps the current z so only x and y follow the path.
				currentPosition.z		=	transform.localPosition.z;
				transform.localPosition	=	currentPosition;

				currentOffset += Time.deltaTime * WalkSpeed;

				yield return new WaitForEndOfFrame ();
			}
			SetState (State.IDLE);
		}
		private void EndWalk ()
		{
			if (null != WalkSecondaryAnimation)
			{
				animation.Blend (WalkSecondaryAnimation.name, 0.0f, 0.0f);
			}
		}

		private void BeginFeed ()
		{
			if (null != FeedAnimation)
			{
				animation.CrossFade (FeedAnimation.name);
			}
			if (null != FeedSecondaryAnimation)
			{
				animation.Blend (FeedSecondaryAnimation.name, 1.0f, 0.0f);
			}
		}
		private void EndFeed ()
		{
			if (null != FeedSecondaryAnimation)
			{
				animation.Blend (FeedSecondaryAnimation.name, 0.0f, 0.0f);
			}
		}

		private Vector3 ZeroPosition ()
		{
			return default(Vector3);
		}

		/// <summary>
		/// Starts at the current local position and keeps drawing random points in the box, mapped
		/// back through the inverse isometric transform and offset from basePosition. A point is
		/// kept only if its squared distance from the last kept point is at least
		/// minimumStepDistance squared. Drawing stops once the sum of squared step distances
		/// reaches pathLength squared; with 10 and 2, twenty-five steps of squared length 4 would
		/// reach 100.
		/// </summary>
		private Vector3[] GenerateRandomPath (float pathLength, float minimumStepDistance)
		{
			float currentOffset = 0f;

			List<Vector3> pathPoints = new List<Vector3> ();
			pathPoints.Add (this.transform.localPosition);

			// This local named transform hides the component's transform, which is why the
			// component is reached through this.transform.
			ViewportTransform	transform			=	Life.Unity.Application.UnityConfig.IsometricTransform;
			float				minimalOffset2		=	Mathf.Pow (minimumStepDistance, 2);
			while (currentOffset < pathLength * pathLength)
			{
				Vector3 currentPathPoint	=	this.basePosition + UnityConversionHelper.CommonToUnity (transform.InverseTransform (new ClientConfig ((1f - UnityEngine.Random.value * 2f) * this.Bounds.extents.x, 0.0f, (1f - UnityEngine.Random.value * 2f) * this.Bounds.extents.z)));
				float	currentOffset2		=	(pathPoints [pathPoints.Count - 1] - currentPathPoint).sqrMagnitude;
				if (currentOffset2 >= minimalOffset2)
				{
					currentOffset += currentOffset2;
					pathPoints.Add (currentPathPoint);
				}
			}

			return pathPoints.ToArray ();
		}

		// Returns the interpolated path of the input path
		private Vector3[] SmoothPath (Vector3[] pathInput, float interpolationFactor)
		{
			// Samples a Bézier curve whose control points are pathInput. A factor below 1 is
			// raised to 1. Sample count is inputs times the rounded factor, minus one, plus one: 4
			// points with factor 2 give 7, so 8 samples at t = 0, 1/7, …, 1.
			int numberOfPathInputElements	=	0,
				numberOfInterpolated		=	0;
			if (1.0f > interpolationFactor)
			{
				interpolationFactor			=	1.0f;
			}
			numberOfPathInputElements		=	pathInput.Length;
			numberOfInterpolated			=	numberOfPathInputElements *
												Mathf.RoundToInt (interpolationFactor) -
												1;
			List<Vector3>						pathInputInterpolated	=	new List <Vector3>(numberOfInterpolated);
			float								currentOffset			=	0f;

			for (Int32 interpolatedOffset = 0; interpolatedOffset < numberOfInterpolated + 1; interpolatedOffset++)
			{
				// t runs evenly from 0 at the first sample to 1 at the last.
				currentOffset				=	Mathf.InverseLerp (0, numberOfInterpolated, interpolatedOffset);

				List<Vector3>					interpolatedList		=	new List <Vector3> (pathInput);

				// De Casteljau reduction: each pass lerps neighbouring points of a fresh copy by
				// t, leaving the curve point at index 0.
				for (Int32 subInterpolatedOffset = numberOfPathInputElements - 1; subInterpolatedOffset > 0; subInterpolatedOffset--)
				{
					for (Int32 subSubInterpolatedOffset = 0; subSubInterpolatedOffset < subInterpolatedOffset; subSubInterpolatedOffset++)
					{
						interpolatedList [subSubInterpolatedOffset]	=	(1.0f - currentOffset) * interpolatedList [subSubInterpolatedOffset] + currentOffset * interpolatedList [subSubInterpolatedOffset + 1];
					}
				}
				pathInputInterpolated.Add (interpolatedList [0]);
			}
			return pathInputInterpolated.ToArray ();
		}
	}

	public abstract class TrajectoryBehaviourBase : MonoBehaviour
	{
		public float Duration;
		public float AmplitudeMin;
		public float AmplitudeMax;
		public Vector3 TargetPositionMin;
		public Vector3 TargetPositionMax;
		public Vector3 Direction;
		public float Delay;

		/// <summary>
		/// When true, Awake starts the movement after Delay with no callback.
		/// </summary>
		public bool StartAutomatically = true;

		public System.Action FinishedCallback;

		void Awake ()
		{
			if (this.StartAutomatically)
			{
				StartMovement ();
			}
		}

		protected internal void StartMovement ()
		{
			StartMovementAfterWithCallback (Delay, null);
		}

		protected internal void StartMovementAfter (float delay)
		{
			StartMovementAfterWithCallback (delay, null);
		}

		protected internal void StartMovementWithCallback (System.Action finishedCallback)
		{
			StartMovementAfterWithCallback (Delay, finishedCallback);
		}

		/// <summary>
		/// Every start overload funnels here. It replaces FinishedCallback and starts a new
		/// coroutine without stopping one already running.
		/// </summary>
		protected internal void StartMovementAfterWithCallback (float delay, System.Action finishedCallback)
		{
			this.FinishedCallback = finishedCallback;
			StartCoroutine (CreateMovementRoutine (delay));
		}

		/// <summary>
		/// After the delay it picks a random target and amplitude, each lerped between its min and
		/// max by one random value, and measures the arc length. Position is blended along the arc
		/// in proportion to elapsed time; with Duration 2 and length 100, 0.5 s in gives a shift of
		/// 25.
		/// </summary>
		private IEnumerator CreateMovementRoutine (float delay)
		{
			yield return new WaitForSeconds (delay);

			// Calculate current working parameters
			float			currentOffset					=	0.0f;
			ClientConfig	startPosition					=	UnityConversionHelper.UnityToCommon (this.transform.localPosition);
			ClientConfig	targetPosition					=	UnityConversionHelper.UnityToCommon (UnityEngine.Vector3.Lerp (this.TargetPositionMin, this.TargetPositionMax, UnityEngine.Random.value));
			ClientConfig	direction						=	UnityConversionHelper.UnityToCommon (this.Direction);
			float			currentInitialShiftAmplitude	=	UnityEngine.Mathf.Lerp (this.AmplitudeMin, this.AmplitudeMax, UnityEngine.Random.value);
			float			initialPixelShift				=	CurveMath.ChordArcLength (startPosition, targetPosition, currentInitialShiftAmplitude);

			while (currentOffset < this.Duration)
			{
				// Time advances before the point is computed, so the first frame already moves,
				// and the last frame can pass Duration by up to one deltaTime.
				currentOffset					+=	UnityEngine.Time.deltaTime;
				float	currentPixelShift		=	(currentOffset / this.Duration) * initialPixelShift;

				ClientConfig	point			=	CurveMath.BlendPoints (startPosition, targetPosition, direction, currentInitialShiftAmplitude, currentPixelShift);

				this.transform.localPosition	=	UnityConversionHelper.CommonToUnity (point);

				yield return new WaitForEndOfFrame ();
			}
			// Runs after the movement ends. A Duration of zero or less skips the loop, so the
			// callback fires right after the delay.
			if (null != FinishedCallback)
			{
				FinishedCallback ();
			}
		}
	}
	public abstract class ParticleSystemPauseOnInvisibleBase : UnityEngine.MonoBehaviour
	{
		// Reference visibility area will be the screen size times ratio
		public float BufferRatio = 1.0f;
		public float UpdateVisibleTimer = 0.2f;

		private UnityEngine.ParticleSystem particleSystemComponent;
		/// <summary>
		/// Width over height is read once, at field initialisation; the float cast keeps it from
		/// being integer division.
		/// </summary>
		private float screenAspectRatio = (float)UnityConfig.DisplayMetrics.WidthPixels / UnityConfig.DisplayMetrics.HeightPixels;

		private float visibleTimer;
		private bool isVisible = true;

		/// <summary>
		/// Removes only this component, not the GameObject, when no ParticleSystem sits on the same
		/// object.
		/// </summary>
		private void Awake ()
		{
			this.particleSystemComponent	=	this.GetComponent<UnityEngine.ParticleSystem>();
			if (null == this.particleSystemComponent)
			{
				// Consider it as having effect without consequences
				UnityEngine.Object.Destroy (this);
			}
		}

		/// <summary>
		/// While visible, visibility is checked only every UpdateVisibleTimer seconds; while
		/// paused, it is checked every frame so playback resumes quickly. The timer starts at zero,
		/// so the first check happens on the first frame.
		/// </summary>
		private void Update ()
		{
			if (isVisible)
			{
				if (0.0f > (this.visibleTimer -= UnityEngine.Time.deltaTime))
				{
					this.visibleTimer	=	this.UpdateVisibleTimer;
					if (IsInCameraView () != isVisible)
					{
						// Reached only when the camera check disagrees with isVisible, so this
						// flips the state.
						SetPlaying (!isVisible);
					}
				}
			} else
			{
				if (IsInCameraView () != isVisible)
				{
					SetPlaying (!isVisible);
				}
			}
		}

		/// <summary>
		/// Play(true) and Pause(true) also act on child particle systems.
		/// </summary>
		private void SetPlaying (bool visible)
		{
			this.isVisible	=	visible;
			if (this.isVisible)
			{
				this.particleSystemComponent.Play (true);
			} else
			{
				this.particleSystemComponent.Pause (true);
			}
		}

		/// <summary>
		/// Visible when within orthographicSize times BufferRatio of the main camera vertically,
		/// and that times the aspect horizontally. Size 5, ratio 1 and aspect 16/9 mean |dy| &lt; 5
		/// and |dx| &lt; 8.89. Without a main camera it returns false, which pauses the effect.
		/// </summary>
		private bool IsInCameraView ()
		{
			if (null != UnityEngine.Camera.main)
			{
				UnityEngine.Vector3	cameraOrigin			=	UnityEngine.Camera.main.transform.position,
										selfOffset				=	this.transform.position;
				float				verticalOrigin			=	UnityEngine.Camera.main.orthographicSize;
				
				return	UnityEngine.Mathf.Abs (selfOffset.x - cameraOrigin.x) < (verticalOrigin * this.BufferRatio * this.screenAspectRatio) &&
						UnityEngine.Mathf.Abs (selfOffset.y - cameraOrigin.y) < (verticalOrigin * this.BufferRatio);
			} else
			{
				return false;
			}
		}
	}
	public abstract class SmoothMovesAutoSwapMaterialBase : UnityEngine.MonoBehaviour
	{
		public Material OriginalMaterial;
		public Material SwapMaterial;

		void Start () {
			
			// Swaps materials on the first SmoothMoves.BoneAnimation found under this object.
			Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<SmoothMoves.BoneAnimation> (this, true).SwapMaterial (this.OriginalMaterial, this.SwapMaterial);
		}
	}
	public abstract class ButtonTriggerableBase : RefreshableBase
	{
		public abstract void Refresh ();

		/// <summary>
		/// Hooks the object's UIButton click to Refresh after base setup; without a button, Refresh
		/// is never wired to clicks.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();

			UIButton customButton = UnityComponentHelper.FindComponent<UIButton> (this, true);
			if (null == customButton)
			{
				return;
			}
			customButton.onClick.Add (new EventDelegate (this.Refresh));
		}
		protected override void HandlePreloadComplete (object sender, System.EventArgs e)
		{
		}
	}
	public abstract class ButtonCustomEventBase : ButtonTriggerableBase
	{
		public string Event = string.Empty;
		public string Parameter;		// Transferrable from outside
		public string StringParameter;	// Transferrable from outside
		public object ObjectParameter;	// Transferrable from outside!
		public ButtonAction OnClickEvent;
		public Action<object, PayloadEventArgs> OnTriggerEvent;

		/// <summary>
		/// Number of Update calls after a trigger before the button is armed again.
		/// </summary>
		private readonly int forceOuterObservance = 3;
		private int frameCountdown = 0;
		private bool isArmed = false;

		/// <summary>
		/// Fires only when armed, GetPreloader returns non-null and a handler is set. It disarms
		/// and starts the cooldown. The payload carries OnClickEvent, StringParameter and
		/// ObjectParameter.
		/// </summary>
		public override void Refresh ()
		{
			if (this.isArmed && null != GetPreloader () && null != this.OnTriggerEvent)
			{
				StartCoroutine (TriggerEventRoutine (new PayloadEventArgs (OnClickEvent, StringParameter, ObjectParameter)));

				frameCountdown	=	this.forceOuterObservance;
				isArmed			=	false;
			}
		}

		/// <summary>
		/// Subscribes to every DialogueBase in its parents, inactive ones included, before
		/// base.Awake wires the click.
		/// </summary>
		protected override void Awake ()
		{
			DialogueBase[] dialogues = this.GetComponentsInParent<DialogueBase> (true);
			foreach (DialogueBase dialog in dialogues)
			{
				dialog.SubscribeTrigger (this);
			}

			base.Awake ();
		}

		protected override void HandlePreloadComplete (System.Object sender, System.EventArgs e)
		{
			// isArmed starts false, so clicks before preloading completes are ignored.
			this.isArmed = true;
		}

		private System.Collections.IEnumerator TriggerEventRoutine (PayloadEventArgs args)
		{
			yield return new WaitForEndOfFrame ();

			// The handler is checked again because it may have been cleared during the
			// end-of-frame wait.
			if (null != this.OnTriggerEvent)
			{
				this.OnTriggerEvent (this, args);
			}
		}

		/// <summary>
		/// After a trigger the countdown reads 3. It drops to 2 and 1 with isArmed false, and on
		/// reaching 0 it sets isArmed true, so the third Update re-arms the button.
		/// </summary>
		protected void Update ()
		{
			if (0 < this.frameCountdown)
			{
				isArmed	=	0 == (this.frameCountdown -= 1);
			}
		}
	}
	public abstract class ButtonCustomEventLabelBase : ButtonCustomEventBase
	{
		public UILabel Label;

		/// <summary>
		/// Copies the label text into ObjectParameter before the base trigger; without a label, the
		/// click does nothing.
		/// </summary>
		public override void Refresh ()
		{
			if (null != this.Label)
			{
				this.ObjectParameter = this.Label.text;
				base.Refresh ();
			}
		}
	}
	public abstract class ButtonCustomEventOfferBridgeBase : UnityEngine.MonoBehaviour
	{
		public EventCodes.EventCode[] OfferFamiliesFilter;

		// Search it where neeeded
		public ButtonCustomEventBase GetCustomEventButton ()
		{
			// Finds a ButtonCustomEventBase on or under this object at each call rather than
			// storing one.
			return UnityComponentHelper.FindComponent<ButtonCustomEventBase>(this, true);
		}
	}
}
