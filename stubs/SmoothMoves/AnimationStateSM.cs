// Stand-in for SmoothMoves' AnimationStateSM: the playback state of one clip (speed, position,
// whether it plays).
namespace SmoothMoves
{
    public class AnimationStateSM
    {
        public string name;
        public float speed = 1f;
        public float normalizedTime;

        internal bool playing;
    }
}
