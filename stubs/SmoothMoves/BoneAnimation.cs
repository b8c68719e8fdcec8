// Stand-in for SmoothMoves' BoneAnimation: keeps its clips and which of them play, at what speed and
// position; the clips' frames are not here, so time does not move them and nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public class BoneAnimation : MonoBehaviour
    {
        public AnimationClipSM_Lite[] mAnimationClips = new AnimationClipSM_Lite[0];

        private readonly Dictionary<string, AnimationStateSM> states = new Dictionary<string, AnimationStateSM>();
        private AnimationClip defaultClip;

        /// <summary>The default clip: the first of the clips.</summary>
        public AnimationClip clip
        {
            get
            {
                if (defaultClip == null && mAnimationClips.Length > 0)
                {
                    defaultClip = new AnimationClip();
                    defaultClip.name = mAnimationClips[0].animationName;
                }
                return defaultClip;
            }
        }

        /// <summary>The state of the clip of the name, or null when there is no such clip.</summary>
        public AnimationStateSM this[string name]
        {
            get
            {
                AnimationStateSM state;
                if (name == null) return null;
                if (states.TryGetValue(name, out state)) return state;
                foreach (AnimationClipSM_Lite c in mAnimationClips)
                {
                    if (c != null && c.animationName == name)
                    {
                        state = new AnimationStateSM();
                        state.name = name;
                        states[name] = state;
                        return state;
                    }
                }
                return null;
            }
        }

        /// <summary>Plays the clip and stops the others; false when there is no such clip. A clip that
        /// already plays goes on from where it is.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationStateSM state = this[animation];
            if (state == null) return false;
            foreach (AnimationStateSM other in states.Values)
            {
                if (other != state) Stop(other);
            }
            state.playing = true;
            return true;
        }

        /// <summary>Fades into the clip; with no frames to blend, it plays at once.</summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public bool IsPlaying(string animation)
        {
            AnimationStateSM state = this[animation];
            return state != null && state.playing;
        }

        /// <summary>Stops every clip and rewinds it.</summary>
        public void Stop()
        {
            foreach (AnimationStateSM state in states.Values) Stop(state);
        }

        /// <summary>Stops the clip of the name and rewinds it.</summary>
        public void Stop(string animation)
        {
            AnimationStateSM state = this[animation];
            if (state != null) Stop(state);
        }

        private static void Stop(AnimationStateSM state)
        {
            state.playing = false;
            state.normalizedTime = 0f;
        }

        /// <summary>Draws with the swap material where the original one was used.</summary>
        public void SwapMaterial(Material original, Material swap)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (r.sharedMaterial == original) r.sharedMaterial = swap;
            }
        }
    }
}
