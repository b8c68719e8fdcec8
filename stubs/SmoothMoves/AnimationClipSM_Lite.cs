// Stand-in for SmoothMoves' AnimationClipSM_Lite: the name of one of a bone animation's clips.
namespace SmoothMoves
{
    [System.Serializable]
    public class AnimationClipSM_Lite
    {
        public string animationName;
    }
}
