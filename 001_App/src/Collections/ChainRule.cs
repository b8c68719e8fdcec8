/*
 * Builds a shorter tree than BranchingRule. A record whose Length is 0 is rescheduled through
 * ScheduleNext. The second branch visits each GroupRecord in the container's Materials with
 * ShortTreeBuilder, sends an UnlinkRequest, then calls PopPending to move the record under the
 * last group pushed during that visit.
 */
namespace Collections
{
	internal sealed class ChainRule :
		global::Sessions.RuleBase
	{
		/// <summary>
		/// Builds fresh nodes on each call. Handle caches the result.
		/// </summary>
		public override global::App.Threading.RuleNode<global::Sessions.RuleContext2> BuildTree()
		{
			return new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
			{
				new ZeroCountCheck(this, new ScheduleNext(this)),
				new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
				{
					new global::Behaviors.GatedPredicateNode<global::Sessions.RuleContext2>((global::App.Threading.RuleNode<global::Sessions.RuleContext2>)new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
					{
						new global::Behaviors.ForAllNode<global::Sessions.RuleContext2, global::Nodes.GroupRecord>(new ShortTreeBuilder(this), Bind, GetChildren),
						new AddCompletionNotice(this)
					})),
					new PopPending(this)
				})
			});
		}
		
		/// <summary>
		/// Same as BranchingRule.Bind: it sets Current for each visited group and returns the same
		/// context.
		/// </summary>
		private static global::Sessions.RuleContext2 Bind(global::Nodes.GroupRecord node, global::Sessions.RuleContext2 context)
		{
			context.Current = node;
			return context;
		}
		/// <summary>
		/// Reads the groups from the record's container Materials(), as BranchingRule does.
		/// </summary>
		private static global::Nodes.GroupRecord[] GetChildren(global::Sessions.RuleContext2 context)
		{
			return global::Algorithms.Enumerables.I<global::Nodes.GroupRecord>(context.State.GetContainer().Materials());
		}
	}
}
