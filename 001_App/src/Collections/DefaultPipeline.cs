/*
 * Builds the rule tree for this pipeline. The top node branches on the state's IsAllowed flag. On
 * the allowed side it lists handlers for a CompleteEvent, for a SkipEvent and for the same-user
 * check. Most leaves either dispatch requests or raise a SyncNotice through the session's Notifier
 * instead of returning data.
 */
using App.Threading;
using Archive;
using Behaviors;
using Sessions;

namespace Collections
{
	public sealed class DefaultPipeline : RuleBuilderBase
	{
		public override RuleNode<RuleContext> BuildRules()
		{
			// Raises only the Completed notice and does not change the state on this path.
			RuleNode<RuleContext> completeRules = new JRFilter(new ApplyModeAction(SyncNotice.Completed));

			// ClearKey runs before Start. The two dispatched requests switch picking off before
			// the mode is set to Pending.
			RuleNode<RuleContext> skipRules = new JrFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
			{
				new ToggleFlagAction(true),
				new ResetStateAction(),
				new SetPickNoneAction(SendStatus.Pending),
				new ApplyModeAction(SyncNotice.Cleared)
			}));

			// IsCancelled is nullable, so there are three cases. A null value fetches the
			// committed record through RefreshAction, and its callback leaves IsCancelled non-null
			// for the next evaluation.
			KeyedSwitch<RuleContext, bool?> cancelSwitch = new KeyedSwitch<RuleContext, bool?>(
				context => context.GetState().IsCancelled,
				new KeyedCase<RuleContext, bool?>[]
				{
					new KeyedCase<RuleContext, bool?>(true, new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
					{
						new JSFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
						{
							new ToggleFlagAction(false),
							new SetPickNoneAction(SendStatus.Pending),
							new ApplyModeAction(SyncNotice.Cleared)
						})),
						new JoFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
						{
							new ToggleFlagAction(false),
							new CreateDefaultAction()
						})),
						new JpFilter(new ResetStateAction()),
						new ApplyModeAction(SyncNotice.Restored)
					})),
					new KeyedCase<RuleContext, bool?>(false, new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
					{
						new ToggleFlagAction(false),
						new CreateDefaultAction()
					})),
					new KeyedCase<RuleContext, bool?>(null, new RefreshAction())
				});

			RuleNode<RuleContext> userRules = new FlaggedFilter(
				cancelSwitch,
				new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
				{
					new JoFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
					{
						new ToggleFlagAction(false),
						new SetPickNoneAction(SendStatus.Pending),
						new ApplyModeAction(SyncNotice.Cleared)
					})),
					new JpFilter(new ResetStateAction()),
					new ApplyModeAction(SyncNotice.UserChanged)
				}));

			// When the state is not allowed, only a CompleteEvent handler matches, and it reports
			// with false.
			return new EnabledFilter(
				new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
				{
					completeRules,
					skipRules,
					userRules
				}),
				new JRFilter(new ReportAction(false)));
		}
	}
}
