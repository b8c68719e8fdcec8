namespace Collections
{
	internal partial class BranchingRule
	{
		/// <summary>
		/// Closing step of the BranchingRule branches, each of which has set IsActive. An active
		/// entry whose tasks are all met is ready to claim (ii), and a start event claims it: its
		/// reward is paid and its offset set, so that the next run closes it (ij). An entry with a
		/// task not met stays open (iI). An entry past its deadline is left as it is.
		/// </summary>
		private sealed class BranchingRuleSteps :
			global::Behaviors.PredicateNode<global::Sessions.RuleContext2>
		{
			public BranchingRuleSteps(BranchingRule owner) : base(new FlagHasValue(
				new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
				{
					new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
					{
						new global::Behaviors.ForAllNode<global::Sessions.RuleContext2, global::Nodes.GroupRecord>(new ExecuteLoopCheck(owner, null), Bind, GetChildren),
						new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
						{
							new RequiresJo(new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
							{
								new NotifyDirectNodes(owner),
								new SetDeadline()
							})),
							new KindAssignment(owner, global::Core.Quality.ii)
						})
					}),
					new KindAssignment(owner, global::Core.Quality.iI)
				}),
				null))
			{
			}
		}
	}
}
