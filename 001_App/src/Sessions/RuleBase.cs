/*
 * Base for rules that handle a request by running a tree of small nodes over a RuleContext2.
 * Handle wraps the entity and holder in a new context, builds the tree through BuildTree on first
 * use and keeps it for later calls. Each nested node type pairs a test or an action on the
 * context's record with the rule's Filter and Source. Tests read fields such as Length, Ticks,
 * Offset and IsActive. Actions change those fields or pass messages and commands to Filter.A.
 * MarkProcessed, PropagateNode and PopPending share the record's LabelSet and TagSet and the
 * context's pending stack while the container's groups are visited.
 */
namespace Sessions
{
	internal abstract class RuleBase :
		global::Core.IRequestHandler
	{
		/// <summary>
		/// Built once by Handle and reused. The nodes hold a reference to this rule and read Filter
		/// and Source only when they run, so values set after the build are still seen.
		/// </summary>
		protected global::App.Threading.RuleNode<RuleContext2> tree;
		private global::Logging.Command filter;
		private global::Nodes.NamedRecord target;
		private global::Core.ObjectContext source;
		#region Property
		/// <summary>
		/// Every message or command sent by a node goes to A on this object, so it must be set
		/// before such nodes run.
		/// </summary>
		public global::Logging.Command Filter
		{
			get { return filter; }
			internal set { filter = value; }
		}
		public global::Nodes.NamedRecord Target
		{
			get { return target; }
			internal set { target = value; }
		}
		/// <summary>
		/// Passed to the requirement and Evaluate checks. FinishLoop also stores its GetTotalBytes
		/// value as the record's Revision.
		/// </summary>
		public global::Core.ObjectContext Source
		{
			get { return source; }
			internal set { source = value; }
		}
		#endregion
		public abstract global::App.Threading.RuleNode<RuleContext2> BuildTree();
		/// <summary>
		/// Each call gets a fresh context, so Current and the pending stack start empty. The as
		/// cast leaves State null for any entity that is not a TimedRecord.
		/// </summary>
		public virtual void Handle(global::Logging.Host host, global::Core.Entity entity, global::Core.Context context = null)
		{
			RuleContext2 created = new RuleContext2();
			created.Holder = context;
			created.State = entity as global::Nodes.TimedRecord;
			RuleContext2 location = created;
			// The tree is built once per rule instance and then shared by every later call.
			if (null == this.tree)
			{
				this.tree = this.BuildTree();
			}
			this.tree.Execute(location);
		}
		
		/// <summary>
		/// Passes only when Holder is a StartEvent; a null Holder fails.
		/// </summary>
		protected sealed class RequiresJo :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public RequiresJo(global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return context.HasHolderOfType<StartEvent>();
			}
		}
		
		/// <summary>
		/// Passes only when Holder is a StopEvent; a null Holder fails.
		/// </summary>
		protected sealed class RequiresJp :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public RequiresJp(global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return context.HasHolderOfType<StopEvent>();
			}
		}
		
		/// <summary>
		/// Needs a NodeWrapper holder whose Node is the group now in Current. Because of the
		/// &amp;&amp;, the as cast and the Node read happen only after the type check has passed.
		/// </summary>
		protected sealed class RequiresJiWithMatchingKind :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public RequiresJiWithMatchingKind(global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return context.HasHolderOfType<NodeWrapper>() && (global::Core.ModelEntity)context.Current == (global::Core.ModelEntity)((object)context.Holder as NodeWrapper).Node;
			}
		}
		
		/// <summary>
		/// Passes only when the record's Offset is exactly 0.
		/// </summary>
		protected sealed class NoStackValueZero :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public NoStackValueZero(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return 0L == context.State.GetOffset();
			}
		}
		
		protected sealed class ApplyOrMatchDt :
			global::Behaviors.FilterNode<RuleContext2>
		{
			/// <summary>
			/// The steps object keeps owner, so Source is read each time the test runs rather than
			/// being fixed when the tree is built.
			/// </summary>
			public ApplyOrMatchDt(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(new ApplyOrMatchSteps { owner = owner }.Execute, child) { }
			private sealed class ApplyOrMatchSteps
			{
				public RuleBase owner;
				
				public bool Execute(RuleContext2 context)
				{
					bool result;
					// With a positive length the entry must meet its requirements. Otherwise both container
					// calls must succeed, and the second runs only if the first does.
					if (0L < context.State.GetLength())
					{
						result = context.State.MeetsRequirements(this.owner.Source);
					}
					else
					{
						result = (context.State.GetContainer().AreNeighborsReady(this.owner.Source) && context.State.GetContainer().MeetsRequirements(this.owner.Source, new global::Core.ShortcutKey[0]));
					}
					return result;
				}
			}
		}
		
		/// <summary>
		/// Passes only when the record's Length is 0. In BranchingRule this selects the branch that
		/// can reschedule.
		/// </summary>
		protected sealed class ZeroCountCheck :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public ZeroCountCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return 0L == context.State.GetLength();
			}
		}
		
		/// <summary>
		/// True only when the container's IsLocked holds true; null and false both give false.
		/// </summary>
		protected sealed class FlagSetCheck :
			global::Behaviors.ConditionalNode<RuleContext2>
		{
			public FlagSetCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> whenTrue, global::App.Threading.RuleNode<RuleContext2> whenFalse) : base(Test, whenTrue, whenFalse) { }
			private static bool Test(RuleContext2 context)
			{
				System.Nullable<bool> flag = context.State.GetContainer().IsLocked;
				return flag.GetValueOrDefault() && flag != null;
			}
		}
		
		/// <summary>
		/// Passes while IsActive is null, which is the value ScheduleNext leaves. Any SetFlag call
		/// moves the record out of this state.
		/// </summary>
		protected sealed class NoOptionalValueCheck :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public NoOptionalValueCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return !context.State.GetIsActive().HasValue;
			}
		}
		
		/// <summary>
		/// The test is false when the record's GetKind already equals the given quality. The action
		/// passes a NodeMessage carrying that quality, with the record as Node, to Filter.A.
		/// </summary>
		protected sealed class KindAssignment :
			global::Behaviors.GatedPredicateNode<RuleContext2>
		{
			/// <summary>
			/// One steps object is shared, so Test and Add3 see the same owner and quality.
			/// </summary>
			public KindAssignment(RuleBase owner, global::Core.Quality quality) : this(new KindAssignmentSteps { owner = owner, quality = quality }) { }
			private KindAssignment(KindAssignmentSteps gate) : base(gate.Test, gate.Add3) { }
			private sealed class KindAssignmentSteps
			{
				public RuleBase owner;
				public global::Core.Quality quality;
				
				public bool Test(RuleContext2 context)
				{
					return this.quality != context.State.GetKind();
				}
				
				public void Add3(RuleContext2 context)
				{
					this.owner.Filter.A(new global::Messages.NodeMessage
					{
						Node = context.State,
						Parameters = this.quality
					});
				}
			}
		}
		
		/// <summary>
		/// Stores the given bool in IsActive. SetFlag(true) and SetFlag(false) both make
		/// NoOptionalValueCheck fail afterwards.
		/// </summary>
		protected sealed class SetFlag :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public SetFlag(RuleBase owner, bool value) : base(new SetFlagSteps { value = value }.Run) { }
			private sealed class SetFlagSteps
			{
				public bool value;
				
				public void Run(RuleContext2 context)
				{
					context.State.SetIsActive(new System.Nullable<bool>(this.value));
				}
			}
		}
		
		/// <summary>
		/// Returns IsActive itself. Reading .Value on a null IsActive throws
		/// InvalidOperationException, so IsActive must have been set first.
		/// </summary>
		protected sealed class FlagHasValue :
			global::Behaviors.ConditionalNode<RuleContext2>
		{
			public FlagHasValue(global::App.Threading.RuleNode<RuleContext2> whenTrue, global::App.Threading.RuleNode<RuleContext2> whenFalse) : base(Test, whenTrue, whenFalse) { }
			private static bool Test(RuleContext2 context)
			{
				return context.State.GetIsActive().Value;
			}
		}
		
		/// <summary>
		/// Compares the current time with the record's Length. For example, with Length 1000, a
		/// time of 900 passes and 1000 fails. After ScheduleNext, this means the next run time has
		/// not been reached.
		/// </summary>
		protected sealed class CounterBelowLimit :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public CounterBelowLimit(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return context.GetTicks() < context.State.GetLength();
			}
		}
		
		/// <summary>
		/// Reads the record's own Ticks, not the context's GetTicks. SetTimestamp is the node here
		/// that writes that field.
		/// </summary>
		protected sealed class PositiveCountCheck :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public PositiveCountCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return 0L < context.State.GetTicks();
			}
		}
		
		/// <summary>
		/// A Start of 0 or less fails. Otherwise the current time must be strictly after Start:
		/// with Start 500, a time of 501 passes and 500 fails.
		/// </summary>
		protected sealed class PastDeadlineCheck :
			global::Behaviors.ConditionalNode<RuleContext2>
		{
			public PastDeadlineCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> whenTrue, global::App.Threading.RuleNode<RuleContext2> whenFalse) : base(Test, whenTrue, whenFalse) { }
			private static bool Test(RuleContext2 context)
			{
				global::Nodes.TimedRecord record = context.State;
				return 0L < record.GetStart() && context.GetTicks() > record.GetStart();
			}
		}
		
		/// <summary>
		/// Bonus takes Start when Start is positive, otherwise the current time. For example, Start
		/// 0 with a time of 700 gives Bonus 700.
		/// </summary>
		protected sealed class SetDeadline :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public SetDeadline() : base(Apply) { }
			private static void Apply(RuleContext2 context)
			{
				global::Nodes.TimedRecord record = context.State;
				record.SetBonus((0L < record.GetStart()) ? record.GetStart() : context.GetTicks());
			}
		}
		
		/// <summary>
		/// Copies the current time into the record's Ticks. Any value above 0 then makes
		/// PositiveCountCheck pass on a later run.
		/// </summary>
		protected sealed class SetTimestamp :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public SetTimestamp(RuleBase owner) : base(Apply) { }
			private static void Apply(RuleContext2 context)
			{
				context.State.SetTicks(context.GetTicks());
			}
		}
		
		/// <summary>
		/// Passes an UnlinkRequest for the record to Filter.A. It changes no record field.
		/// </summary>
		protected sealed class AddCompletionNotice :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public AddCompletionNotice(RuleBase owner) : base(new AddCompletionNoticeSteps { owner = owner }.Run) { }
			private sealed class AddCompletionNoticeSteps
			{
				public RuleBase owner;
				
				public void Run(RuleContext2 context)
				{
					this.owner.Filter.A(new global::Commands.UnlinkRequest
					{
						Link = context.State
					});
				}
			}
		}
		
		protected sealed class ScheduleNext :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public ScheduleNext(RuleBase owner) : base(Apply) { }
			private static void Apply(RuleContext2 context)
			{
				global::Nodes.TimedRecord record = context.State;
				// These are DateTime ticks of 100 ns each; e.g. Weight = 30 puts the next run
				// 300,000,000 ticks after now. Ticks outside DateTime's range make the constructor
				// or AddSeconds throw.
				System.DateTime dateTime = new global::System.DateTime(context.GetTicks()).AddSeconds((double)record.GetContainer().Weight);
				// Length now holds the next run time, which CounterBelowLimit compares against the
				// current time.
				record.SetLength(dateTime.Ticks);
				record.SetBonus(0L);
				// Setting IsActive back to null makes NoOptionalValueCheck pass again on the next
				// run.
				record.SetIsActive(default(System.Nullable<bool>));
				if (0f < record.GetContainer().Scale)
				{
					// Value is measured from the new run time, not from now; e.g. Weight = 30 and Scale
					// = 10 give now plus 40 seconds.
					record.SetValue(dateTime.AddSeconds((double)record.GetContainer().Scale).Ticks);
				}
				else
				{
					// A Scale of 0 or less stores 0 in Value.
					record.SetValue(0L);
				}
			}
		}
		
		/// <summary>
		/// Needs Flags above 0 and a version no higher than Flags. For example, Flags 3 admits
		/// versions up to 3, and Flags 0 admits none.
		/// </summary>
		protected sealed class WithinWindowCheck :
			global::Behaviors.ConditionalNode<RuleContext2>
		{
			public WithinWindowCheck(global::App.Threading.RuleNode<RuleContext2> whenTrue, global::App.Threading.RuleNode<RuleContext2> whenFalse) : base(Test, whenTrue, whenFalse) { }
			private static bool Test(RuleContext2 context)
			{
				return 0u < context.State.GetContainer().Flags && context.State.GetVersion() < context.State.GetContainer().Flags + 1u;
			}
		}
		
		/// <summary>
		/// With includeAll, any socket or pin counts. Otherwise both lists go through FilterByScope
		/// with the state's parent. Pins is filtered and checked only when the Sockets result is
		/// false.
		/// </summary>
		protected sealed class HasPendingNodes :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public HasPendingNodes(bool includeAll, global::App.Threading.RuleNode<RuleContext2> child) : base(new PendingNodesSteps { includeAll = includeAll }.Test, child) { }
			private sealed class PendingNodesSteps
			{
				public bool includeAll;
				
				public bool Test(RuleContext2 context)
				{
					global::Nodes.TimedRecord record = context.State;
					if (this.includeAll)
					{
						return 0 < record.GetContainer().Sockets().Count || 0 < record.GetContainer().Pins().Count;
					}
					return global::Algorithms.Enumerables.A<global::Handlers.MappedEntry>(global::Core.ScopeExtensions.FilterByScope(record.GetContainer().Sockets(), ((MessageBase)context.State).GetParent())) || global::Algorithms.Enumerables.A<global::Handlers.MappedEntry>(global::Core.ScopeExtensions.FilterByScope(record.GetContainer().Pins(), ((MessageBase)context.State).GetParent()));
				}
			}
		}
		
		protected sealed class FinishLoop :
			global::Behaviors.ActionRule<RuleContext2>
		{
			/// <summary>
			/// The test passes while Revision is 0 or below. Execute then sets Revision to Source's
			/// total bytes, so a positive total makes the test fail on later runs.
			/// </summary>
			public FinishLoop(RuleBase owner) : base(Test, new FinishLoopSteps { owner = owner }.Execute) { }
			private static bool Test(RuleContext2 context)
			{
				return 0L >= context.State.GetRevision();
			}
			private sealed class FinishLoopSteps
			{
				public RuleBase owner;
				
				public void Execute(RuleContext2 context)
				{
					global::Nodes.TimedRecord record = context.State;
					// When Attachments is empty, nothing is sent, but Revision is still updated
					// below.
					if (0 < record.GetContainer().Attachments().Count)
					{
						this.owner.Filter.A(new global::Commands.AddItemsCommand
						{
							Entries = record.GetContainer().Attachments(),
							Ratio = 1f,
							Item = record
						});
					}
					record.SetRevision(this.owner.Source.GetTotalBytes());
				}
			}
		}
		
		/// <summary>
		/// Sends the container's Sockets for the record with Ratio 1, or nothing when there are
		/// none.
		/// </summary>
		protected sealed class NotifyDirectNodes :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public NotifyDirectNodes(RuleBase owner) : base(new NotifyDirectNodesSteps { owner = owner }.Execute) { }
			private sealed class NotifyDirectNodesSteps
			{
				public RuleBase owner;
				
				public void Execute(RuleContext2 context)
				{
					global::Nodes.TimedRecord record = context.State;
					if (0 < record.GetContainer().Sockets().Count)
					{
						this.owner.Filter.A(new global::Commands.AddItemsCommand
						{
							Entries = record.GetContainer().Sockets(),
							Ratio = 1f,
							Item = record
						});
					}
				}
			}
		}
		
		/// <summary>
		/// Sends the container's Pins for the record with Ratio 1, or nothing when there are none.
		/// </summary>
		protected sealed class NotifyEdgeNodes :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public NotifyEdgeNodes(RuleBase owner) : base(new NotifyEdgeNodesSteps { owner = owner }.Execute) { }
			private sealed class NotifyEdgeNodesSteps
			{
				public RuleBase owner;
				
				public void Execute(RuleContext2 context)
				{
					global::Nodes.TimedRecord record = context.State;
					if (0 < record.GetContainer().Pins().Count)
					{
						this.owner.Filter.A(new global::Commands.AddItemsCommand
						{
							Entries = record.GetContainer().Pins(),
							Ratio = 1f,
							Item = record
						});
					}
				}
			}
		}
		
		/// <summary>
		/// Sends Current's linked nodes for the record, then records Current's Id in TagSet, which
		/// VisitedCheck reads.
		/// </summary>
		protected sealed class PropagateNode :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public PropagateNode(RuleBase owner) : base(new PropagateNodeSteps { owner = owner }.Execute) { }
			private sealed class PropagateNodeSteps
			{
				public RuleBase owner;
				
				public void Execute(RuleContext2 context)
				{
					global::Nodes.GroupRecord current = context.Current;
					if (0 < current.GetLinkedNodes().Count)
					{
						this.owner.Filter.A(new global::Commands.AddItemsCommand
						{
							Entries = current.GetLinkedNodes(),
							Ratio = 1f,
							Item = context.State
						});
					}
					// Add runs only for an id not yet in TagSet.
					if (!context.State.GetTagSet().Contains(((global::Core.ModelEntity)current).Id))
					{
						context.State.GetTagSet().Add(((global::Core.ModelEntity)current).Id);
					}
				}
			}
		}
		
		/// <summary>
		/// Runs once per visited group. The first selector marks an unprocessed group through
		/// KindSelector, keyed on its Category. Because MarkProcessed adds the Id to LabelSet,
		/// ProcessedCheck in the second selector then passes for that same group, which propagates
		/// linked nodes and moves the record under the top pending group. A group already in TagSet
		/// matches VisitedCheck before that.
		/// </summary>
		protected sealed class DefaultTreeBuilder :
			global::Behaviors.PredicateNode<RuleContext2>
		{
			public DefaultTreeBuilder(RuleBase self) : base(new global::Behaviors.CompositeSequence<RuleContext2>(new global::App.Threading.RuleNode<RuleContext2>[]
			{
				new global::Behaviors.CompositeSelector<RuleContext2>(new global::App.Threading.RuleNode<RuleContext2>[]
				{
					new RuleBase.ProcessedCheck(self, null),
					new RuleBase.KindSelector(self, new RuleBase.MarkProcessed(self))
				}),
				new global::Behaviors.CompositeSelector<RuleContext2>(new global::App.Threading.RuleNode<RuleContext2>[]
				{
					new RuleBase.VisitedCheck(self, null),
					new RuleBase.ProcessedCheck(self, new global::Behaviors.CompositeSequence<RuleContext2>(new global::App.Threading.RuleNode<RuleContext2>[]
					{
						new RuleBase.PropagateNode(self),
						new RuleBase.PopPending(self)
					})),
					new RuleBase.KindEqualsCheck(self, global::Core.ShortcutKey.JT, null)
				})
			}))
			{
			}
		}
		
		/// <summary>
		/// A group already in LabelSet matches the first ProcessedCheck. Otherwise KindSelector
		/// runs MarkProcessed and then PropagateNode, which pushes the group for ChainRule's
		/// PopPending and sends its linked nodes.
		/// </summary>
		protected sealed class ShortTreeBuilder :
			global::Behaviors.CompositeSelector<RuleContext2>
		{
			public ShortTreeBuilder(RuleBase self) : base(new global::App.Threading.RuleNode<RuleContext2>[]
			{
				new RuleBase.ProcessedCheck(self, null),
				new RuleBase.KindSelector(self, new global::Behaviors.CompositeSequence<RuleContext2>(new global::App.Threading.RuleNode<RuleContext2>[]
				{
					new RuleBase.MarkProcessed(self),
					new RuleBase.PropagateNode(self)
				}))
			})
			{
			}
		}
		
		/// <summary>
		/// Tests LabelSet, which MarkProcessed fills. The builders pass a null child.
		/// </summary>
		protected sealed class ProcessedCheck :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public ProcessedCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return context.State.GetLabelSet().Contains(((global::Core.ModelEntity)context.Current).Id);
			}
		}
		
		/// <summary>
		/// Tests TagSet, which PropagateNode fills.
		/// </summary>
		protected sealed class VisitedCheck :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public VisitedCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(Test, child) { }
			private static bool Test(RuleContext2 context)
			{
				return context.State.GetTagSet().Contains(((global::Core.ModelEntity)context.Current).Id);
			}
		}
		
		/// <summary>
		/// Uses the Category of the group in Current as the key for the child.
		/// </summary>
		protected sealed class KindSelector :
			global::Behaviors.KeyedSwitch<RuleContext2, global::Core.ShortcutKey>
		{
			public KindSelector(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(SelectKey, child) { }
			private static global::Core.ShortcutKey SelectKey(RuleContext2 context)
			{
				return ((global::Core.ModelEntity)context.Current).Category;
			}
		}
		
		/// <summary>
		/// Passes when Current's Category equals the key given at construction. The key is stored
		/// in its own steps object.
		/// </summary>
		protected sealed class KindEqualsCheck :
			global::Behaviors.FilterNode<RuleContext2>
		{
			public KindEqualsCheck(RuleBase owner, global::Core.ShortcutKey key, global::App.Threading.RuleNode<RuleContext2> child) : base(new KindEqualsSteps { key = key }.Test, child) { }
			private sealed class KindEqualsSteps
			{
				public global::Core.ShortcutKey key;
				
				public bool Test(RuleContext2 context)
				{
					return ((global::Core.ModelEntity)context.Current).Category == this.key;
				}
			}
		}
		
		/// <summary>
		/// Asks Current to Evaluate with Source and the record's Length. ExecuteLoopCheck runs the
		/// same test on a PredicateNode base.
		/// </summary>
		protected sealed class ExecuteCheck :
			global::Behaviors.GatedPredicateNode<RuleContext2>
		{
			public ExecuteCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(new ExecuteCheckSteps { owner = owner }.Test, child) { }
			private sealed class ExecuteCheckSteps
			{
				public RuleBase owner;
				
				public bool Test(RuleContext2 context)
				{
					return context.Current.Evaluate(this.owner.Source, context.State.GetLength());
				}
			}
		}
		
		protected sealed class ExecuteLoopCheck :
			global::Behaviors.PredicateNode<RuleContext2>
		{
			public ExecuteLoopCheck(RuleBase owner, global::App.Threading.RuleNode<RuleContext2> child) : base(new ExecuteLoopCheckSteps { owner = owner }.Test, child) { }
			private sealed class ExecuteLoopCheckSteps
			{
				public RuleBase owner;
				
				public bool Test(RuleContext2 context)
				{
					return context.Current.Evaluate(this.owner.Source, context.State.GetLength());
				}
			}
		}
		
		/// <summary>
		/// A group whose Id is already in LabelSet is skipped entirely. A new group is added and
		/// pushed once, so the top of the stack is the last new group marked.
		/// </summary>
		protected sealed class MarkProcessed :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public MarkProcessed(RuleBase owner) : base(Apply) { }
			private static void Apply(RuleContext2 context)
			{
				global::Nodes.GroupRecord current = context.Current;
				if (!context.State.GetLabelSet().Contains(((global::Core.ModelEntity)current).Id))
				{
					context.State.GetLabelSet().Add(((global::Core.ModelEntity)current).Id);
					// Stack.Contains scans the whole stack, so its cost grows with the number of
					// pending groups.
					if (!context.pending.Contains(current))
					{
						context.pending.Push(current);
					}
				}
			}
		}
		
		/// <summary>
		/// Only the top of the stack, the last group pushed, becomes the parent; the rest are
		/// cleared. For example, if A and then B were pushed, B is the parent and A is dropped. An
		/// empty stack sends nothing.
		/// </summary>
		protected sealed class PopPending :
			global::Behaviors.ActionRule<RuleContext2>
		{
			public PopPending(RuleBase owner) : base(new PopPendingSteps { owner = owner }.Execute) { }
			private sealed class PopPendingSteps
			{
				public RuleBase owner;
				
				public void Execute(RuleContext2 context)
				{
					if (0 < context.pending.Count)
					{
						global::Nodes.GroupRecord current = context.pending.Pop();
						this.owner.Filter.A(new global::Messages.MoveNodeMessage
						{
							Parent = current,
							Child = context.State
						});
						context.pending.Clear();
					}
				}
			}
		}
	}
}
