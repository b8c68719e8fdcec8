using App.Threading;
using Behaviors;

namespace TutorialSteps
{
    public abstract partial class BehaviourNode
    {
        /// <summary>
        /// First behaviour of the chase, combat, guard and extended steps. Its tree is not in the
        /// code base, so it has no child: it changes nothing and succeeds, so the steps' other
        /// behaviours still run.
        /// </summary>
        public sealed class am : ObjectFilter
        {
            public am(BehaviourNode owner) : base((RuleNode<object>)null)
            {
            }
        }
    }
}
