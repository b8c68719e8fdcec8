using System;

using App.Views;
using Game2;
using Life.Unity.Utility;
using Text2;

namespace App.Actions
{
    /// <summary>
    /// A component that plays an animation once and reports its completion.
    /// </summary>
    public class OneShotAnimationBehaviour : ITransformSource
    {
        private CameraFollowState followState;
        private SmoothMoves.BoneAnimation animation;
        private bool playback;
        private Action<ITransformSource> animationCompleted;

        /// <summary>
        /// Gets the follow state this component is attached to.
        /// </summary>
        public CameraFollowState GetPosition()
        {
            return followState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App.Actions.OneShotAnimationBehaviour"/> class.
        /// </summary>
        /// <param name='followState'>
        /// Follow state holding the animated object.
        /// </param>
        /// <param name='unityCustomDataSet'>
        /// Custom data set holding the completion handler.
        /// </param>
        public OneShotAnimationBehaviour(CameraFollowState followState, Life.Unity.Model.ViewCustomDataSet unityCustomDataSet)
        {
            this.followState = followState;
            // The data set entry must hold an Action<ITransformSource>. With any other type, the
            // as cast leaves the handler null.
            this.animationCompleted += unityCustomDataSet[Messages2.vE()] as Action<ITransformSource>;
            this.animation = UnityComponentHelper.FindComponent<SmoothMoves.BoneAnimation>(this.followState.characterController, true);
        }

        /// <summary>
        /// Plays the animation.
        /// </summary>
        public void Reset()
        {
            // playback is set by Reset, Move and Rotate and cleared by Scale on completion. Once
            // the clip is not playing, the next Scale call invokes the handler once.
            this.playback = true;
            this.animation.Play(Messages2.uO());
        }

        /// <summary>
        /// Called when an idle animation is requested.
        /// </summary>
        public void Move()
        {
            this.playback = true;
        }

        /// <summary>
        /// Called when an animation stop is requested. Stops the animation.
        /// </summary>
        public void Rotate()
        {
            this.playback = true;
            // After the stop, the next Scale sees the clip not playing and reports completion.
            this.animation.Stop(Messages2.uO());
        }

        /// <summary>
        /// Called per frame.
        /// </summary>
        /// <param name="t">Delta time.</param>
        public void Scale(float t)
        {
            if(this.playback)
            {
                // Completion means only that the clip is not playing now. A clip that has not
                // started yet also counts.
                if(false == this.animation.IsPlaying(Messages2.uO()))
                {
                    this.playback = false;
                    this.animationCompleted(this);
                }
            }
        }
    }

    /// <summary>
    /// A component that plays a special animation and reports its completion.
    /// </summary>
    public class LoopAnimationBehaviour : ITransformSource
    {
        private CameraFollowState followState;
        private SmoothMoves.BoneAnimation animation;
        private bool playback;
        private Action<ITransformSource> animationCompleted;

        /// <summary>
        /// Gets the follow state this component is attached to.
        /// </summary>
        public CameraFollowState GetPosition()
        {
            return followState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App.Actions.LoopAnimationBehaviour"/> class.
        /// </summary>
        /// <param name='followState'>
        /// Follow state holding the animated object.
        /// </param>
        /// <param name='unityCustomDataSet'>
        /// Custom data set holding the completion handler.
        /// </param>
        public LoopAnimationBehaviour(CameraFollowState followState, Life.Unity.Model.ViewCustomDataSet unityCustomDataSet)
        {
            this.followState = followState;
            // The data set entry must hold an Action<ITransformSource>. With any other type, the
            // handler stays null.
            this.animationCompleted += unityCustomDataSet[Messages2.vE()] as Action<ITransformSource>;
            this.animation = UnityComponentHelper.FindComponent<SmoothMoves.BoneAnimation>(this.followState.characterController, true);
        }

        /// <summary>
        /// Plays the animation.
        /// </summary>
        public void Reset()
        {
            // playback stays true until completion. The first Scale call where the clip is not
            // playing invokes the handler.
            this.playback = true;
            this.animation.Play(Messages2.ul());
        }

        /// <summary>
        /// Called when an idle animation is requested.
        /// </summary>
        public void Move()
        {
            this.playback = true;
        }

        /// <summary>
        /// Called when an animation stop is requested. Stops the animation.
        /// </summary>
        public void Rotate()
        {
            this.playback = true;
            // After the stop, the next Scale reports completion.
            this.animation.Stop(Messages2.ul());
        }

        /// <summary>
        /// Called per frame.
        /// </summary>
        /// <param name="t">Delta time.</param>
        public void Scale(float t)
        {
            if(this.playback)
            {
                if(false == this.animation.IsPlaying(Messages2.ul()))
                {
                    this.playback = false;
                    this.animationCompleted(this);
                }
            }
        }
    }
}
