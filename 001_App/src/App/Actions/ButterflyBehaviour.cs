/*
 * Drives one character through an endless walk/idle cycle along grid paths. ButterflyBehaviour
 * shares one CameraFollowState with both of its states. Its constructor takes a path-extension
 * delegate and a heading callback from the ViewCustomDataSet and passes them to WalkState. Reset
 * enters the current state, picking Walk when none is set. Scale advances that state each tick
 * and, when its Update returns false, exits it and enters the other kind. Move only exits, while
 * Rotate exits and clears current so the next Reset starts from Walk. WalkState moves the shared
 * focus along a Polyline and fetches a new path whenever progress passes 1, while IdleState plays
 * clips that match an idle name prefix.
 */
namespace App.Actions
{
    using Algorithms;
    using App.Core;
    using App.Views;
    using Common2;
    using Game2;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using static LifeViewMonoBehaviour;
    using SmoothMoves;
    using System;
    using System.Collections.Generic;
    using Text2;
    using UnityEngine;

    public class ButterflyBehaviour : ITransformSource
    {
        public CameraFollowState GetPosition()
        {
            return this.state;
        }

        private void SetState(CameraFollowState value)
        {
            this.state = value;
        }

        public ButterflyBehaviour(CameraFollowState state, ViewCustomDataSet data)
        {
            this.SetState(state);
            // Both lookups use `as`, so the stored values must be exactly these delegate types;
            // any other type gives null, and WalkState.Update invokes both unguarded.
            Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath> pathProvider = data[Messages2.PathProviderKey()] as Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath>;
            Action<ClientConfig> headingChanged = data[Messages2.HeadingCallbackKey()] as Action<ClientConfig>;
            // Exactly one state per kind is kept; Scale's switch relies on both Walk and Idle
            // entries existing.
            this.states.Add(StateKind.Walk, new WalkState(StateKind.Walk, state, pathProvider, headingChanged));
            this.states.Add(StateKind.Idle, new IdleState(StateKind.Idle, state));
        }

        public void Reset()
        {
            // Walk is chosen only on the first Reset or after Rotate; after Move, current is kept
            // and Reset re-enters that same state.
            if (this.current == null)
            {
                this.current = this.states[StateKind.Walk];
            }
            // Enter runs even if current was already active, so two Resets in a row enter the same
            // state twice.
            this.current.Enter();
        }

        /// <summary>
        /// Exits the active state but keeps it as current, so a later Reset re-enters it rather
        /// than restarting from Walk.
        /// </summary>
        public void Move()
        {
            if (this.current != null)
            {
                this.current.Exit();
            }
        }

        /// <summary>
        /// Clearing current here is what makes the next Reset begin with Walk.
        /// </summary>
        public void Rotate()
        {
            if (this.current != null)
            {
                this.current.Exit();
                this.current = null;
            }
        }

        /// <summary>
        /// Reset must have run since the last Rotate, because current is dereferenced without a
        /// check.
        /// </summary>
        public void Scale(float elapsed)
        {
            if (!this.current.Update(elapsed))
            {
                this.current.Exit();
                // A finished Walk hands over to Idle and a finished Idle to Walk; the new state's
                // Enter picks its own duration and animation.
                switch (this.current.Kind())
                {
                    case StateKind.Walk:
                        this.current = this.states[StateKind.Idle];
                        break;

                    case StateKind.Idle:
                        this.current = this.states[StateKind.Walk];
                        break;
                }
                this.current.Enter();
            }
        }

        private IState current;
        private CameraFollowState state;
        private Dictionary<StateKind, IState> states = new Dictionary<StateKind, IState>();

        /// <summary>
        /// Moves the shared focus along the current polyline for a random time and keeps the path
        /// growing through the path provider.
        /// </summary>
        private sealed class WalkState : ButterflyBehaviour.IState
        {
            public WalkState(ButterflyBehaviour.StateKind kind, CameraFollowState state, Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath> pathProvider, Action<ClientConfig> headingChanged)
            {
                this.SetKind(kind);
                this.state = state;
                this.pathProvider = pathProvider;
                this.headingChanged = headingChanged;
                this.baseSpeed = state.characterController.MoveSpeed;
                this.animation = UnityComponentHelper.FindComponent<BoneAnimation>(this.state.characterController, true);
                this.controller = UnityComponentHelper.FindComponent<CharacterControllerDefaultBase>(this.state.characterController, true);
                // The first walk lasts 2–60 seconds; later walks draw from durationRange only once
                // remaining has gone negative.
                this.remaining = UnityEngine.Random.Range(2f, 60f);
            }

            public void Enter()
            {
                // Update reports completion only when remaining drops below zero, so every walk
                // after an expiry gets 30–60 s, while a walk stopped by Move or Rotate resumes
                // with its leftover time.
                if (0f > this.remaining)
                {
                    this.remaining = UnityEngine.Random.Range(this.durationRange.x, this.durationRange.y);
                }
                // The int overload of Random.Range excludes its upper bound, so index falls in [0,
                // Length); WalkAnimations must not be empty.
                int index = UnityEngine.Random.Range(0, this.controller.WalkAnimations.Length);
                string walkAnimation = this.controller.WalkAnimations[index];
                float speed = 0f;
                if (walkAnimation != null && walkAnimation == Messages2.SlowWalkAnimation())
                {
                    this.state.characterController.MoveSpeed = 0.45f * speed;
                    // The slow walk plays at 1.0–1.3× and other walks at 1.1–1.6×; with
                    // Random.value 0.5 that is 1.15 and 1.35.
                    speed = 1f + 0.3f * UnityEngine.Random.value;
                }
                else
                {
                    this.state.characterController.MoveSpeed = 0.56f * speed;
                    speed = 1.1f + 0.5f * UnityEngine.Random.value;
                }
                // Every clip whose name starts with the chosen animation gets this rate, which
                // covers both the walk-suffixed and idle-suffixed variants set below.
                IEnumerable<AnimationClipSM_Lite> clips = Enumerables.Where<AnimationClipSM_Lite>(this.animation.mAnimationClips, new Func<AnimationClipSM_Lite, bool>(candidate => candidate.animationName.StartsWith(walkAnimation)));
                foreach (AnimationClipSM_Lite clip in clips)
                {
                    AnimationStateSM animationState = this.animation[clip.animationName];
                    if (animationState != null)
                    {
                        animationState.speed = speed;
                    }
                }
                // The controller receives the suffixed names, and Exit later stops exactly these
                // names.
                this.controller.SetWalkAnimation(walkAnimation + Messages2.WalkSuffix());
                this.controller.SetIdleAnimation(walkAnimation + Messages2.IdleSuffix());
                // Ground speed follows the playback rate: 0.45 × 1.15 = 0.5175 for the slow walk,
                // or 0.56 × 1.35 = 0.756 otherwise.
                if (walkAnimation != null && walkAnimation == Messages2.SlowWalkAnimation())
                {
                    this.state.characterController.MoveSpeed = 0.45f * speed;
                    return;
                }
                this.state.characterController.MoveSpeed = 0.56f * speed;
            }

            /// <summary>
            /// Returning false tells ButterflyBehaviour.Scale to exit this state and switch to
            /// Idle.
            /// </summary>
            public bool Update(float elapsed)
            {
                if (0f > (this.remaining -= elapsed))
                {
                    return false;
                }
                // zoomSpeed is the 0–1 parameter along the polyline, and dividing by TotalLength
                // turns MoveSpeed into a fraction; speed 0.756 on length 2 over 0.5 s adds 0.189.
                this.state.zoomSpeed = this.state.zoomSpeed + elapsed * (this.state.characterController.MoveSpeed / this.state.zoom.TotalLength());
                // Past the end, the path is continued from its last two cells, converted to points
                // with X→x, 0→y and Y→z, and progress restarts at 0, so any overshoot past 1 is
                // dropped.
                if (this.state.zoomSpeed > 1f)
                {
                    // The last cell and the one before it are passed so the provider can avoid
                    // stepping straight back; view needs at least two points.
                    WeightedPath path = this.pathProvider(this.state.view, this.state.view.GetPoints()[this.state.view.GetPoints().Length - 1], this.state.view.GetPoints()[this.state.view.GetPoints().Length - 2]);
                    ClientConfig[] points = new ClientConfig[path.GetPoints().Length];
                    for (int i = 0; i < path.GetPoints().Length; i++)
                    {
                        GridPartition.GridCell cell = path.GetPoints()[i];
                        points.SetValue(new ClientConfig((float) cell.X(), 0f, (float) cell.Y()), i);
                    }
                    this.state.zoom = new Polyline(points);
                    this.state.view = path;
                    this.state.zoomSpeed = 0f;
                }
                // The position has a fixed offset of −0.5 on x and +0.5 on z; for example, point
                // (3, 0, 4) is placed at (2.5, 0, 4.5).
                this.state.focus.ApplyPosition(ClientConfig.Add(this.state.zoom.PointAt(this.state.zoomSpeed), new ClientConfig(-0.5f, 0f, 0.5f)));
                // The heading is reported on every tick from the tangent at the same parameter,
                // even when it has not changed.
                ClientConfig heading = this.state.zoom.TangentAt(this.state.zoomSpeed);
                this.headingChanged(heading);
                return true;
            }

            /// <summary>
            /// Only the two animation names currently set on the controller are stopped; an empty
            /// or null name is skipped.
            /// </summary>
            public void Exit()
            {
                if (!string.IsNullOrEmpty(this.controller.GetWalkAnimation()))
                {
                    this.animation.Stop(this.controller.GetWalkAnimation());
                }
                if (!string.IsNullOrEmpty(this.controller.GetIdleAnimation()))
                {
                    this.animation.Stop(this.controller.GetIdleAnimation());
                }
            }

            public StateKind Kind()
            {
                return this.kind;
            }

            private void SetKind(StateKind value)
            {
                this.kind = value;
            }

            /// <summary>
            /// Used for every walk after the first expiry; x is the minimum and y the maximum in
            /// seconds.
            /// </summary>
            private readonly Vector2 durationRange = new Vector2(30f, 60f);
            private readonly Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath> pathProvider;
            private readonly Action<ClientConfig> headingChanged;
            private float remaining;
            private CameraFollowState state;
            private float baseSpeed;
            private BoneAnimation animation;
            private CharacterControllerDefaultBase controller;
            private StateKind kind;
        }

        /// <summary>
        /// Plays a random idle clip for 8–12 s and switches to another random one every 4–6 s.
        /// </summary>
        private sealed class IdleState : ButterflyBehaviour.IState
        {
            public IdleState(ButterflyBehaviour.StateKind kind, CameraFollowState state)
            {
                this.SetKind(kind);
                this.state = state;
                this.animation = UnityComponentHelper.FindComponent<BoneAnimation>(this.state.characterController, true);
            }

            public StateKind Kind()
            {
                return this.kind;
            }

            private void SetKind(StateKind value)
            {
                this.kind = value;
            }

            public void Enter()
            {
                // With no idle-prefixed clip, remaining is 0, so the first Update with positive
                // elapsed goes negative and hands straight back to Walk; with elapsed 0 it stays.
                if (this.PlayRandomIdle(false))
                {
                    this.remaining = UnityEngine.Random.Range(this.durationRange.x, this.durationRange.y);
                }
                else
                {
                    this.remaining = 0f;
                }
            }

            public bool Update(float elapsed)
            {
                if (0f > (this.remaining -= elapsed))
                {
                    return false;
                }
                // When the switch timer runs out, the crossfade to another idle clip also draws a
                // fresh 4–6 s timer.
                if (0f > (this.nextSwitch -= elapsed))
                {
                    this.PlayRandomIdle(true);
                }
                return true;
            }

            public void Exit()
            {
                // Stop with no name halts every animation on the bone animation, not only the idle
                // clip.
                this.animation.Stop();
            }

            private bool PlayRandomIdle(bool crossFade)
            {
                AnimationClipSM_Lite[] allClips = this.animation.mAnimationClips;
                IEnumerable<AnimationClipSM_Lite> clips = Enumerables.Where<AnimationClipSM_Lite>(allClips, new Func<AnimationClipSM_Lite, bool>(candidate => candidate.animationName.StartsWith(Messages2.IdlePrefix())));
                IEnumerator<AnimationClipSM_Lite> enumerator = clips.GetEnumerator();
                // Returns false when no clip matches, which tells Enter to end idling at once.
                if (!enumerator.MoveNext())
                {
                    return false;
                }
                // The first MoveNext already sits on clip one, and the loop skips 0 to count−1
                // more; with 3 clips and skip 2 the third clip plays.
                for (int skip = UnityEngine.Random.Range(0, Enumerables.Count<AnimationClipSM_Lite>(clips)), i = 0; i < skip; i++)
                {
                    enumerator.MoveNext();
                }
                // Later switches blend over 0.3 s, while the first clip hard-stops everything and
                // then plays.
                if (crossFade)
                {
                    this.animation.CrossFade(enumerator.Current.animationName, 0.3f);
                }
                else
                {
                    this.animation.Stop();
                    this.animation.Play(enumerator.Current.animationName);
                }
                this.nextSwitch = UnityEngine.Random.Range(this.switchRange.x, this.switchRange.y);
                return true;
            }

            private readonly Vector2 durationRange = new Vector2(8f, 12f);
            private readonly Vector2 switchRange = new Vector2(4f, 6f);
            private float remaining;
            private float nextSwitch;
            private CameraFollowState state;
            private BoneAnimation animation;
            private ButterflyBehaviour.StateKind kind;
        }

        /// <summary>
        /// Scale uses these two values to pick the state that follows.
        /// </summary>
        private enum StateKind
        {
            Walk = 0,
            Idle = 1
        }

        /// <summary>
        /// Update returns false when the state is done; Enter and Exit bracket each active period.
        /// </summary>
        private interface IState
        {
            ButterflyBehaviour.StateKind Kind();
            void Enter();
            bool Update(float elapsed);
            void Exit();
        }
    }
}
