/*
 * Builds a two-part rule tree: a save branch for a state that is loading, followed by session
 * rules. The save branch inspects the current SettingsArchive from the Notifier service. The
 * session branch tracks Attempts, Limit and the nullable Succeeded on the SyncStatus, and many of
 * its leaves end by dispatching an ExtendedRequest that names this builder as Origin.
 */
using App.Threading;
using Archive;
using Behaviors;
using Sessions;

namespace Collections
{
	public sealed class SyncPipeline : RuleBuilderBase
	{
		public override RuleNode<RuleContext> BuildRules()
		{
			// Applies only while IsLoading is true. A dirty archive with mixed labels either
			// removes the Pending entries (on ErrorEvent) or the Committed entries (on StartEvent)
			// and then saves, or it reads both entries and raises Loaded. A dirty archive without
			// mixed labels just saves, and a clean archive is reloaded.
			RuleNode<RuleContext> saveRules = new ActiveFilter(
				new BooleanGateFilter(
					new BooleanGateNegFilter(
						new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
						{
							new JSFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
							{
								new SetPickAction(SendStatus.Pending),
								new SaveAction()
							})),
							new JoFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
							{
								new SetPickAction(SendStatus.Committed),
								new SaveAction()
							})),
							new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
							{
								new PickTwoAction(),
								new ApplyModeAction(SyncNotice.Loaded)
							})
						}),
						new SaveAction()),
					new ReloadAction()));

			// For the same user, the state is committed, IsLoading is set (the flag saveRules
			// checks) and a notification is dispatched.
			FlaggedFilter userRules = new FlaggedFilter(
				new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
				{
					new ToggleFlagAction(false),
					new SetFlagAction(true),
					new NotifyAction()
				}),
				new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
				{
					new JoFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
					{
						new ToggleFlagAction(false),
						new SetPickNoneAction(SendStatus.Pending),
						new NotifyAction()
					})),
					new JpFilter(new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
					{
						new ResetStateAction(),
						new ResetCountAction(),
						new SetNullableAction(null),
						new NotifyAction()
					})),
					new ApplyModeAction(SyncNotice.UserChanged)
				}));

			// Reached when IsAllowed is false and Attempts is positive. Succeeded false is grouped
			// with StopEvent and leads to Failed. Succeeded true is grouped with StartEvent. For
			// example, with Limit 0 it sets Succeeded true, raises Limit to 1 and reports; with
			// Limit 1 it sets Succeeded false and notifies.
			RuleNode<RuleContext> retryRules = new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
			{
				new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
				{
					new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
					{
						new NullableMatchFilter(false, null),
						new JpFilter(null)
					}),
					new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
					{
						new SetNullableAction(false),
						new ApplyModeAction(SyncNotice.Failed),
						new SetFlagAction(true),
						new NotifyAction()
					})
				}),
				new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
				{
					new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
					{
						new NullableMatchFilter(true, null),
						new JoFilter(null)
					}),
					new PositiveCountFilter(
						new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
						{
							new SetNullableAction(false),
							new NotifyAction()
						}),
						new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
						{
							new SetNullableAction(true),
							new IncrementCAction(),
							new ReportAction(false)
						}))
				}),
				new ApplyModeAction(SyncNotice.Retried)
			});

			// With Attempts at 0, Attempts becomes 1 and ReportAction(true) runs, so a later
			// request with Attempts 1 is sent to retryRules.
			RuleNode<RuleContext> sessionRules = new EnabledFilter(
				userRules,
				new PositiveBCountFilter(
					retryRules,
					new CompositeSequence<RuleContext>(new RuleNode<RuleContext>[]
					{
						new IncrementBAction(),
						new ReportAction(true)
					})));

			return new CompositeSelector<RuleContext>(new RuleNode<RuleContext>[]
			{
				saveRules,
				sessionRules
			});
		}
	}
}
