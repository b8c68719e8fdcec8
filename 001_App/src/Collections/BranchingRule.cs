/*
 * Builds the rule tree that RuleBase.Handle runs against a timed record, picking by the record's
 * Ticks, Offset, Length and IsActive values which fields change and which messages go to Filter.
 * The root holds three branches. The first pairs a positive record Ticks with an UnlinkRequest.
 * The second needs an Offset of 0. The last assigns ij and sends an UnlinkRequest. Under Offset 0,
 * the record's Length, the container's IsLocked and the holder type choose between rescheduling, a
 * quality assignment and a pass over the container's Materials that sets IsActive.
 */
namespace Collections
{
	internal partial class BranchingRule :
		global::Sessions.RuleBase
	{
		/// <summary>
		/// Each call creates a new node graph. Handle calls this once and keeps the result in tree,
		/// so everything specific to one run lives in RuleContext2 and not in these nodes.
		/// </summary>
		public override global::App.Threading.RuleNode<global::Sessions.RuleContext2> BuildTree()
		{
			// When Length is 0, FlagSetCheck splits on IsLocked. If it is true, a StopEvent holder
			// stamps Ticks and assigns ik, a StartEvent holder reschedules, and iH is listed last.
			// If it is false or null, the record is rescheduled at once. While the current time is
			// below Length, ih is assigned. With IsActive null, the Materials pass sets IsActive
			// true, and PastDeadlineCheck either sets it false or assigns iI.
			return new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
			{
				new PositiveCountCheck(this, new AddCompletionNotice(this)),
				new NoStackValueZero(this, new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
				{
					new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
					{
						new ApplyOrMatchDt(this, new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[0])),
						new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
						{
							new ZeroCountCheck(this, new FlagSetCheck(this,
								new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
								{
									new RequiresJp(new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
									{
										new SetTimestamp(this),
										new KindAssignment(this, global::Core.Quality.ik)
									})),
									new RequiresJo(new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
									{
										new ScheduleNext(this),
										new FinishLoop(this)
									})),
									new KindAssignment(this, global::Core.Quality.iH)
								}),
								new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
								{
									new ScheduleNext(this),
									new FinishLoop(this)
								}))),
							new CounterBelowLimit(this, new KindAssignment(this, global::Core.Quality.ih)),
							new NoOptionalValueCheck(this, new global::Behaviors.CompositeSelector<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
							{
								new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
								{
									new global::Behaviors.AnyNode<global::Sessions.RuleContext2, global::Nodes.GroupRecord>(new DefaultTreeBuilder(this), Bind, GetChildren),
									new SetFlag(this, true),
									new BranchingRule.BranchingRuleSteps(this)
								}),
								new PastDeadlineCheck(this,
									new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
									{
										new SetFlag(this, false),
										new BranchingRule.BranchingRuleSteps(this)
									}),
									new KindAssignment(this, global::Core.Quality.iI))
							})),
							new BranchingRule.BranchingRuleSteps(this)
						})
					}),
					new KindAssignment(this, global::Core.Quality.ig)
				})),
				new global::Behaviors.CompositeSequence<global::Sessions.RuleContext2>(new global::App.Threading.RuleNode<global::Sessions.RuleContext2>[]
				{
					new KindAssignment(this, global::Core.Quality.ij),
					new AddCompletionNotice(this)
				})
			});
		}
		
		/// <summary>
		/// Writes the group into the same context object and returns it, so the nested builder sees
		/// it as Current. Bind keeps no earlier Current.
		/// </summary>
		private static global::Sessions.RuleContext2 Bind(global::Nodes.GroupRecord node, global::Sessions.RuleContext2 context)
		{
			context.Current = node;
			return context;
		}
		/// <summary>
		/// The groups come from Materials() on the record's container, passed through Enumerables.I
		/// to get an array. State must already be set.
		/// </summary>
		private static global::Nodes.GroupRecord[] GetChildren(global::Sessions.RuleContext2 context)
		{
			return global::Algorithms.Enumerables.I<global::Nodes.GroupRecord>(context.State.GetContainer().Materials());
		}
	}
}
