/*
 * Supplies a behaviour queue made of a single ZeroDurationProcessor bound to this rule set.
 */
using App.Threading;
using Behaviors;
using Sessions;

namespace Collections
{
	internal sealed class DefaultRuleSet : BehaviorBase
	{
		public override RuleNode<CommandState> CreateQueue()
		{
			return new CompositeSequence<CommandState>(new RuleNode<CommandState>[]
			{
				new BehaviorBase.ZeroDurationProcessor(this)
			});
		}
	}
}
