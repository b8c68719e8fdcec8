/*
 * Each handled request runs through a rule queue that is built on first use. Handle wraps the
 * context and the entity, cast to Nodes.Placement, in a fresh CommandState and executes the queue,
 * creating it through CreateQueue when it is still null. ZeroDurationProcessor passes only states
 * whose host value is 0, sends the host node's links to the owner as an AddItemsCommand, and then
 * stores the state's ticks as the host value.
 */
using System;

namespace Sessions
{
	internal abstract class BehaviorBase : Core.IRequestHandler
	{
		protected App.Threading.RuleNode<CommandState> Queue;
		private Logging.Command owner;

		public abstract App.Threading.RuleNode<CommandState> CreateQueue();

		public Logging.Command GetOwner()
		{
			return owner;
		}

		internal void SetOwner(Logging.Command value)
		{
			owner = value;
		}

		public virtual void Handle(Logging.Host host, Core.Entity entity, Core.Context context = null)
		{
			CommandState state;
			CommandState created = new CommandState();
			created.SetHandler(context);
			created.SetHost((object)entity as Nodes.Placement);
			state = created;
			if ((Behaviors.UniqueIdentity)null == (Behaviors.UniqueIdentity)Queue)
			{
				Queue = this.CreateQueue();
			}

			Queue.Execute(state);
		}

		protected sealed class ZeroDurationProcessor : Behaviors.GatedPredicateNode<CommandState>
		{
			public ZeroDurationProcessor(BehaviorBase owner) : base(HasNoValue, new ItemForwarder { Owner = owner }.ForwardItem) { }
			private static bool HasNoValue(CommandState state)
			{
				return 0L == state.GetHost().GetValue();
			}

			private sealed class ItemForwarder
			{
				public BehaviorBase Owner;

				public void ForwardItem(CommandState state)
				{
					if (0 < state.GetHost().GetNode().Links().Count)
					{
						Owner.GetOwner().A(new Commands.AddItemsCommand()
						{
							Entries = state.GetHost().GetNode().Links(),
							Ratio = 1f,
							Item = state.GetHost()
						});
					}

					// Runs even when there are no links, so the gate skips this host next time
					// unless the ticks are 0.
					state.GetHost().SetValue(state.GetTicks());
				}
			}
		}
	}
}
