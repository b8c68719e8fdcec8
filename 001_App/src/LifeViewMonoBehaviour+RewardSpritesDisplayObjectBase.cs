/*
 * Animates reward sprites taken from pools: each reward gets a trajectory object labelled with its
 * display name. Regular rewards only get a jump target slot, while special rewards are placed in a
 * centred row and launched at once. Selecting a sprite whose sheet key matches launches its
 * trajectory toward the bottom-right of the camera and plays a hit particle. Awake hides the three
 * prefabs, copies the jump prefab's tuning so a reset can restore it, and builds the colour map.
 * rewardByTrajectory and finishedTrajectories link the steps until GetBounds clears them.
 * ReadRewardDataSet must supply rewards before GetPosition runs.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using App.Actions;
using Game2;
using Handlers;
using Life.Unity.Model;

using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	/// <summary>
	/// Reward sprite display object base.
	/// </summary>
	public abstract partial class RewardSpritesDisplayObjectBase : LifeViewMonoBehaviour.TileObjectDisplayObjectBase, IDataBindable, IDialogueTriggers, ISelectable
	{
		/// <summary>
		/// The jump sprite prefab.
		/// </summary>
		public LifeViewMonoBehaviour.TrajectoryBehaviourBase JumpSpritePrefab;
		/// <summary>
		/// The fade sprite prefab.
		/// </summary>
		public GameObject FadeSpritePrefab;
		/// <summary>
		/// The hit sprite prefab.
		/// </summary>
		public ParticleSystem HitPrefab;
		/// <summary>
		/// The delay.
		/// </summary>
		public float Delay;
		/// <summary>
		/// The center.
		/// </summary>
		public Vector3 Center;
		/// <summary>
		/// The offset.
		/// </summary>
		public Vector3 Offset;
		/// <summary>
		/// The definition identifiers.
		/// </summary>
		public int[] DefinitionIds;
		/// <summary>
		/// The text colors.
		/// </summary>
		public Color32[] TextColors;
		/// <summary>
		/// The rewards.
		/// </summary>
		private IEnumerable<MappedEntry.ParentLink> rewards;
		/// <summary>
		/// The object repository.
		/// </summary>
		private ContactPresenter dataProvider;
		/// <summary>
		/// The duration.
		/// </summary>
		private float jumpDuration;
		/// <summary>
		/// The amplitude minimum.
		/// </summary>
		private float jumpAmplitudeMin;
		/// <summary>
		/// The amplitude max.
		/// </summary>
		private float jumpAmplitudeMax;
		/// <summary>
		/// The target position minimum.
		/// </summary>
		private Vector3 jumpTargetMin;
		/// <summary>
		/// The target position max.
		/// </summary>
		private Vector3 jumpTargetMax;
		/// <summary>
		/// The origin position.
		/// </summary>
		private Vector3 jumpHomePosition;
		/// <summary>
		/// The fade position.
		/// </summary>
		private Vector3 fadeHomePosition;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			// Prepare the jump sprite
			this.JumpSpritePrefab.gameObject.SetActive(false);
			Life.Unity.Utility.UnityGameObjectHelper.Init(this.JumpSpritePrefab.gameObject);
			
			// The home position is read before ReturnTrajectory so that GetBounds can put pooled
			// trajectories back at the prefab's original spot.
			this.jumpHomePosition = this.JumpSpritePrefab.transform.localPosition;
			this.ReturnTrajectory(this.JumpSpritePrefab);
			// ActivateTrajectory overwrites duration, amplitudes and targets on every launch, so
			// the prefab values are kept here for GetBounds to restore.
			this.jumpDuration = this.JumpSpritePrefab.Duration;
			this.jumpAmplitudeMin = this.JumpSpritePrefab.AmplitudeMin;
			this.jumpAmplitudeMax = this.JumpSpritePrefab.AmplitudeMax;
			this.jumpTargetMin = this.JumpSpritePrefab.TargetPositionMin;
			this.jumpTargetMax = this.JumpSpritePrefab.TargetPositionMax;
			
			// Prepare the fade sprite
			this.FadeSpritePrefab.SetActive(false);
			Life.Unity.Utility.UnityGameObjectHelper.Init(this.FadeSpritePrefab);
			
			// The fade home position is captured the same way and applied to the whole fade pool
			// on reset.
			this.fadeHomePosition = this.FadeSpritePrefab.transform.localPosition;
			this.ReturnFadeSprite(this.FadeSpritePrefab);

			// Prepare the hit sprite
			this.HitPrefab.gameObject.SetActive(false);
			Life.Unity.Utility.UnityGameObjectHelper.Init(this.HitPrefab.gameObject);
			
			// Ids and colours are paired by index and the loop stops at the shorter array: with 3
			// ids and 2 colours only 2 entries are added.
			for(int i = 0; Mathf.Min(this.DefinitionIds.Length, this.TextColors.Length) > i; i++)
			{
				this.colorByRewardType.Add((uint)this.DefinitionIds[i], this.TextColors[i]);
			}
		}
		
		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public new void GetBounds()
		{
			// Stopping coroutines first halts the fade routine started by GetPosition before the
			// state it uses is cleared.
			this.StopAllCoroutines();
			
			// Clearing this set lets ActivateTrajectory launch trajectories again after a reset.
			this.finishedTrajectories.Clear();
			
			// Every mapped trajectory goes back to its pool before the map is emptied.
			foreach(TrajectoryBehaviourBase trajectory in this.rewardByTrajectory.Keys)
			{
				this.ReturnTrajectory(trajectory);
			}
			this.rewardByTrajectory.Clear();
			
			foreach(TrajectoryBehaviourBase trajectory in this.activeTrajectories)
			{
				trajectory.gameObject.SetActive(false);
			}
			// This restores the Awake copies of the flight tuning and turns TweenScale back on,
			// since ActivateTrajectory changes both.
			foreach(TrajectoryBehaviourBase trajectoryComponent in this.activeTrajectories)
			{
				trajectoryComponent.StopAllCoroutines();
				Life.Unity.Utility.UnityComponentHelper.FindComponent<TweenScale>(trajectoryComponent, false).enabled = true;
				
				trajectoryComponent.transform.localPosition = this.jumpHomePosition;
				trajectoryComponent.Duration = this.jumpDuration;
				trajectoryComponent.AmplitudeMin = this.jumpAmplitudeMin;
				trajectoryComponent.AmplitudeMax = this.jumpAmplitudeMax;
				trajectoryComponent.TargetPositionMin = this.jumpTargetMin;
				trajectoryComponent.TargetPositionMax = this.jumpTargetMax;
			}

			// Fade sprites are returned before the list is cleared.
			foreach(GameObject background in this.activeFadeObjects)
			{
				this.ReturnFadeSprite(background);
			}
			
			this.activeFadeObjects.Clear();
			
			foreach(GameObject BackgroundGameObject in this.activeFadeObjects)
			{
				BackgroundGameObject.SetActive(false);
			}

			// Pooled fade sprites go back to the home position captured in Awake.
			foreach(GameObject backgroundComponent in this.fadeSpritePool)
			{
				backgroundComponent.transform.localPosition = this.fadeHomePosition;
			}
			
			// Hit effects are returned to their pool and the tracking list is emptied.
			foreach(ParticleSystem hitGameObject in this.activeHitEffects)
			{
				this.ReturnHitEffect(hitGameObject);
			}
			this.activeHitEffects.Clear();
		}

		/// <summary>
		/// Handles the load content complete callback.
		/// </summary>
		public new void GetHeading()
		{
		}
		
		/// <summary>
		/// Engage this instance.
		/// </summary>
		public new void GetPosition()
		{
			// Where is deferred, so both Count and the loop enumerate the rewards again, and a
			// null rewards sequence throws ArgumentNullException.
			IEnumerable<MappedEntry.ParentLink> backPack = this.rewards.Where(RewardSpritesDisplayObjectBase.IsRegularReward);
			this.rewardByTrajectory.Clear();
			int backPackCount = 0;
			int backPackTotal = backPack.Count();
			foreach(MappedEntry.ParentLink row in backPack)
			{
				LifeViewMonoBehaviour.TrajectoryBehaviourBase trajectory = this.DequeueTrajectory();
				this.rewardByTrajectory.Add(trajectory, row);
				
				// The collider is turned on for the new binding, and ActivateTrajectory turns it
				// off again on launch.
				Life.Unity.Utility.UnityComponentHelper.GetCollider(trajectory).enabled = true;
				// Each tweener is reset and replayed, so a reused pooled object starts its tweens
				// from the beginning.
				foreach(UITweener component in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<UITweener>(trajectory, true))
				{
					component.ResetToBeginning();
					component.Play(true);
				}
				
				// Slot n is Center minus half an Offset plus n Offsets: with Center zero and
				// Offset (2,0,0), slots 0, 1 and 2 give x = -1, 1 and 3. Min and max are equal, so
				// the target is fixed.
				Vector3 origin = this.Center - this.Offset * 0.5f + this.Offset * backPackCount;
				trajectory.TargetPositionMin = origin;
				trajectory.TargetPositionMax = origin;
				LifeViewMonoBehaviour.WidgetSpriteBase[] spriteDisplayObjectBaseComponents = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(trajectory.gameObject, true);
				foreach(LifeViewMonoBehaviour.WidgetSpriteBase spriteDisplayObjectBaseComponent in spriteDisplayObjectBaseComponents)
				{
					// Each sprite widget gets a one-element array with the reward's display name,
					// and OnSelected later matches selections against these sprites' sheet keys.
					spriteDisplayObjectBaseComponent.SetSprites(new string[]
					{
						row.Parent.DisplayName
					});
				}
				backPackCount++;
			}
			
			// Special rewards are counted from zero again, and their total sets the centring
			// below.
			backPack = this.rewards.Where(RewardSpritesDisplayObjectBase.IsSpecialReward);
			backPackCount = 0;
			backPackTotal = backPack.Count();
			foreach(MappedEntry.ParentLink row in backPack)
			{
				// Positions are centred around zero: with 3 rewards and Offset (2,0,0), x is -2, 0
				// and 2, and a single reward sits at 0.
				Vector3 origin = this.Offset * -0.5f * (backPackTotal - 1) + this.Offset * backPackCount;
				LifeViewMonoBehaviour.TrajectoryBehaviourBase trajectory = this.DequeueTrajectory();
				this.rewardByTrajectory.Add(trajectory, row);
				
				Life.Unity.Utility.UnityComponentHelper.GetCollider(trajectory).enabled = true;
				foreach(UITweener component in Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<UITweener>(trajectory, true))
				{
					component.ResetToBeginning();
					component.Play(true);
				}
				
				// Unlike regular rewards, which only get a target, special ones get their start
				// position set directly.
				trajectory.transform.localPosition = origin;
				
				LifeViewMonoBehaviour.WidgetSpriteBase[] spriteDisplayObjectBaseComponents = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(trajectory.gameObject, true);
				foreach(LifeViewMonoBehaviour.WidgetSpriteBase spriteDisplayObjectBaseComponent in spriteDisplayObjectBaseComponents)
				{
					spriteDisplayObjectBaseComponent.SetSprites(new string[]
					{
						row.Parent.DisplayName
					});
				}
				
				trajectory.gameObject.SetActive(true);
				
				// Launching now also marks these as finished, so selecting one later plays only
				// the hit effect.
				this.ActivateTrajectory(trajectory);
				backPackCount++;
			}
			
			// The fade routine starts after both loops have filled rewardByTrajectory.
			this.StartCoroutine(this.CreateFadeRoutine());
		}

		/// <summary>
		/// On Selected.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void OnSelected(Transform selectedObject)
		{
			// The match succeeds when the selected object's name starts with the file name of the
			// first sprite-sheet key found in a trajectory's sprite widgets, and the first such
			// trajectory in the map wins.
			LifeViewMonoBehaviour.TrajectoryBehaviourBase trajectory = this.rewardByTrajectory.Keys.FirstOrDefault(rewardSpritesDisplayObjectBaseComponent
				=> selectedObject.name.StartsWith(System.IO.Path.GetFileName(rewardSpritesDisplayObjectBaseComponent.gameObject.GetComponentsInChildren<LifeViewMonoBehaviour.WidgetSpriteBase>().SelectMany(component => component.GetSpriteSheetPackageKeys()).FirstOrDefault())));
			// A selection that matches nothing has no effect.
			if(null != trajectory)
			{
				// ActivateTrajectory ignores trajectories that were already launched, but the hit
				// effect plays on every matching selection.
				this.ActivateTrajectory(trajectory);
				this.PlayHitEffect(trajectory);
			}
		}

		void IDataBindable.A() { this.GetPosition(); }
		void IDataBindable.a() { this.GetHeading(); }
		void ISelectable.B() { this.GetBounds(); }
		void IDialogueTriggers.A(ViewCustomDataSet data) { this.ReadRewardDataSet(data); }

		/// <summary>
		/// Handle the specified dataBundle.
		/// </summary>
		/// <param name="dataBundle">Data bundle.</param>
		public void ReadRewardDataSet(ViewCustomDataSet dataBundle)
		{
			if(!dataBundle.Contains(Text2.Messages2.RewardsKey()))
			{
				throw new System.Exception(this.GetType().Name + Text2.Messages2.MissingRewardsMessage());
			}
			if(!dataBundle.Contains(Text2.Messages2.FeedManagerKey()))
			{
				throw new System.Exception(this.GetType().Name + Text2.Messages2.MissingFeedManagerMessage());
			}
			this.rewards = dataBundle[Text2.Messages2.RewardsKey()] as System.Collections.Generic.IEnumerable<MappedEntry.ParentLink>;
			this.dataProvider = dataBundle[Text2.Messages2.FeedManagerKey()] as ContactPresenter;
		}
		
		/// <summary>
		/// Ons the fly animation.
		/// </summary>
		private void ActivateTrajectory(LifeViewMonoBehaviour.TrajectoryBehaviourBase trajectory)
		{
			// This guard allows one launch per trajectory until GetBounds clears the set.
			if(this.finishedTrajectories.Contains(trajectory))
			{
				return;
			}
			
			this.finishedTrajectories.Add(trajectory);
			Life.Unity.Utility.UnityComponentHelper.GetCollider(trajectory).enabled = false;
			
			// The trajectory must already be in the map through GetPosition, and its reward
			// decides the label of the fade sprite.
			MappedEntry.ParentLink reward = this.rewardByTrajectory[trajectory];
			GameObject background = this.DequeueFadeSprite();
			this.activeFadeObjects.Add(background);
			
			background.transform.localPosition = trajectory.transform.localPosition;
			background.SetActive(true);
			foreach(UITweener component in Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UITweener>(background, true))
			{
				component.ResetToBeginning();
				component.Play(true);
			}
			
			this.UpdateLabel(background, reward);
			
			// TweenScale stays off during the flight, and GetBounds turns it back on.
			Life.Unity.Utility.UnityComponentHelper.FindComponent<TweenScale>(trajectory, false).enabled = false;
			// Viewport (1, 0) is the bottom-right corner of the main camera, taken at its near
			// clip plane.
			Vector3 movedPosition = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(1.0F, 0F, UnityEngine.Camera.main.nearClipPlane));
			// The scale is set to one while the world target is turned into local space, so the
			// object's own scale is left out of InverseTransformPoint, and it is restored
			// afterwards.
			Vector3 scalor = trajectory.transform.localScale;
			trajectory.transform.localScale = Vector3.one;
			// These fixed values (0.75 duration, amplitude 1.5) replace the prefab tuning until
			// GetBounds restores it.
			trajectory.Duration = 0.75F;
			trajectory.AmplitudeMin = 1.5F;
			trajectory.AmplitudeMax = 1.5F;
			trajectory.TargetPositionMin = trajectory.transform.InverseTransformPoint(movedPosition);
			trajectory.TargetPositionMax = trajectory.transform.InverseTransformPoint(movedPosition);
			trajectory.transform.localScale = scalor;
			
			trajectory.StartMovement();
		}
		
		/// <summary>
		/// Ons the hit animation.
		/// </summary>
		private void PlayHitEffect(LifeViewMonoBehaviour.TrajectoryBehaviourBase trajectory)
		{
			// The hit effect is tracked so that GetBounds can return it, and it plays at the
			// trajectory's local position.
			ParticleSystem hit = this.DequeueHitEffect();
			this.activeHitEffects.Add(hit);
			hit.transform.localPosition = trajectory.transform.localPosition;
			hit.gameObject.SetActive(true);
			hit.Play();
		}
	}
}
