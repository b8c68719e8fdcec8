using App.Views;
using Game2;
using Life.Unity.Utility;
using Text2;

namespace App.Actions
{
	/// <summary>
	/// A component that plays the idle animation of a character at random intervals.
	/// </summary>
    public class IdleAnimationController : ITransformSource
	{
		private CameraFollowState followState;
        private float animationTimeout;
        private SmoothMoves.BoneAnimation animation;

        /// <summary>
        /// Gets the follow state this component is attached to.
        /// </summary>
		public CameraFollowState GetPosition()
        {
            return followState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App.Actions.IdleAnimationController"/> class.
        /// </summary>
        /// <param name='followState'>
        /// Follow state holding the animated object.
        /// </param>
        /// <param name='unityCustomDataSet'>
        /// Custom data set.
        /// </param>
		public IdleAnimationController(CameraFollowState followState, Life.Unity.Model.ViewCustomDataSet unityCustomDataSet)
        {
			this.followState = followState;
            // The animation is looked up on the follow state's character controller.
            this.animation = UnityComponentHelper.FindComponent<SmoothMoves.BoneAnimation>(this.followState.characterController, true);
        }

        /// <summary>
        /// Stops the game object's BoneAnimation and plays the interactivity animation.
        /// </summary>
        public void Reset()
        {
            // Stops everything before playing, so no earlier clip blends in.
            this.animation.Stop();
            this.animation.Play(Messages2.UV(), UnityEngine.PlayMode.StopAll);
        }

        /// <summary>
        /// Called when an idle animation is requested.
        /// </summary>
        public void Move()
        {
        }

        /// <summary>
        /// Called when an animation stop is requested. Stops the idle animation.
        /// </summary>
        public void Rotate()
        {
            this.animation.Stop(Messages2.uL());
        }

        /// <summary>
        /// Called per frame.
        /// </summary>
        /// <param name="t">Delta time.</param>
        public void Scale(float t)
        {
            // The timeout starts at 0, so the first call with a positive delta triggers a
            // cross-fade at once.
            this.animationTimeout -= t;
            
            if(this.animationTimeout < 0)
            {
                // The next idle cross-fade comes 2 to 4 seconds later and blends in over 0.3
                // seconds.
                this.animationTimeout = UnityEngine.Random.Range(2f, 4f);
                this.animation.CrossFade(Messages2.uL(), 0.3f);
            }
        }
    }
}
