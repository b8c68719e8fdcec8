/*
 * Provides the shared machinery behind the sync pipelines. Handle wraps each request in a fresh
 * RuleContext and runs the tree that a subclass builds. The nested node classes supply the
 * predicates and actions those trees are made of. Predicates read the SyncStatus, the type of the
 * handler Context or the Notifier's current archive. Actions change the SyncStatus or dispatch
 * requests through the session, and many of those requests carry the state as Target and this
 * builder as Origin.
 */
using App.Scenery;
using App.Threading;
using Archive;
using Behaviors;
using Commands;
using Configuration;
using Core;
using Logging;
using Messages;

namespace Sessions
{
	/// <summary>
	/// Builds the sync rule tree once and runs it for every incoming request.
	/// </summary>
	public abstract partial class RuleBuilderBase : IRequestHandler
	{
		/// <summary>
		/// Filled by the first Handle call and reused after that, so BuildRules runs once per
		/// builder instance unless this field is cleared.
		/// </summary>
		protected RuleNode<RuleContext> pendingRules;

		public abstract RuleNode<RuleContext> BuildRules();

		public void Handle(Host host, Entity entity, Context context = null)
		{
			RuleContext ruleContext = new RuleContext();
			// The entity must be a SyncStatus for the nodes that read state; any other type leaves
			// the state null.
			ruleContext.SetState(entity as SyncStatus);
			ruleContext.SetHandler(context);
			ruleContext.SetSession(host);
			ruleContext.SetBuilder(this);
			// Built lazily after the context is filled, so BuildRules itself needs no request
			// data.
			if (pendingRules == null)
			{
				pendingRules = BuildRules();
			}
			pendingRules.Execute(ruleContext);
		}

		protected sealed partial class JoFilter : FilterNode<RuleContext>
		{
			public JoFilter(RuleNode<RuleContext> child) : base(Matches, child) { }
			/// <summary>
			/// True only when the handler Context is a StartEvent. JRFilter, JpFilter, JSFilter and
			/// JrFilter below do the same for CompleteEvent, StopEvent, ErrorEvent and SkipEvent.
			/// </summary>
			private static bool Matches(RuleContext context)
			{
				return context.HasHandler<StartEvent>();
			}
		}

		protected sealed partial class JRFilter : FilterNode<RuleContext>
		{
			public JRFilter(RuleNode<RuleContext> child) : base(Matches, child) { }
			private static bool Matches(RuleContext context)
			{
				return context.HasHandler<CompleteEvent>();
			}
		}

		protected sealed partial class JpFilter : FilterNode<RuleContext>
		{
			public JpFilter(RuleNode<RuleContext> child) : base(Matches, child) { }
			private static bool Matches(RuleContext context)
			{
				return context.HasHandler<StopEvent>();
			}
		}

		protected sealed partial class JSFilter : FilterNode<RuleContext>
		{
			public JSFilter(RuleNode<RuleContext> child) : base(Matches, child) { }
			private static bool Matches(RuleContext context)
			{
				return context.HasHandler<ErrorEvent>();
			}
		}

		protected sealed partial class JrFilter : FilterNode<RuleContext>
		{
			public JrFilter(RuleNode<RuleContext> child) : base(Matches, child) { }
			private static bool Matches(RuleContext context)
			{
				return context.HasHandler<SkipEvent>();
			}
		}

		protected sealed partial class ActiveFilter : FilterNode<RuleContext>
		{
			public ActiveFilter(RuleNode<RuleContext> child) : base(Matches, child) { }
			private static bool Matches(RuleContext context)
			{
				// Tests IsLoading, the same flag that SetFlagAction writes.
				return context.GetState().IsLoading;
			}
		}

		protected sealed partial class NullableMatchFilter : FilterNode<RuleContext>
		{
			/// <summary>
			/// The expected value is captured in a small state object so that each instance
			/// compares against its own value. Null is a valid expectation and matches only when
			/// Succeeded is also null.
			/// </summary>
			public NullableMatchFilter(bool? expectedValue, RuleNode<RuleContext> child) : base(new NullableMatchState { expectedValue = expectedValue }.Matches, child) { }
			private sealed class NullableMatchState
			{
				public bool? expectedValue;

				public bool Matches(RuleContext context)
				{
					return expectedValue == context.GetState().Succeeded;
				}
			}
		}

		protected sealed partial class PositiveCountFilter : ConditionalNode<RuleContext>
		{
			public PositiveCountFilter(RuleNode<RuleContext> whenTrue, RuleNode<RuleContext> whenFalse) : base(Matches, whenTrue, whenFalse) { }
			private static bool Matches(RuleContext context)
			{
				// Tests Limit, which IncrementCAction raises and ResetCountAction sets to zero.
				return context.GetState().Limit > 0;
			}
		}

		protected sealed partial class PositiveBCountFilter : ConditionalNode<RuleContext>
		{
			public PositiveBCountFilter(RuleNode<RuleContext> whenTrue, RuleNode<RuleContext> whenFalse) : base(Matches, whenTrue, whenFalse) { }
			private static bool Matches(RuleContext context)
			{
				// Tests Attempts, which IncrementBAction raises; none of these nodes reset it.
				return context.GetState().Attempts > 0;
			}
		}

		protected sealed partial class EnabledFilter : ConditionalNode<RuleContext>
		{
			public EnabledFilter(RuleNode<RuleContext> whenTrue, RuleNode<RuleContext> whenFalse) : base(Matches, whenTrue, whenFalse) { }
			private static bool Matches(RuleContext context)
			{
				return context.GetState().IsAllowed;
			}
		}

		protected sealed partial class FlaggedFilter : ConditionalNode<RuleContext>
		{
			public FlaggedFilter(RuleNode<RuleContext> whenTrue, RuleNode<RuleContext> whenFalse) : base(Matches, whenTrue, whenFalse) { }
			private static bool Matches(RuleContext context)
			{
				return context.GetState().IsSameUser;
			}
		}

		protected sealed partial class SetNullableAction : GatedPredicateNode<RuleContext>
		{
			/// <summary>
			/// Writes the nullable Succeeded. Writing null makes both NullableMatchFilter(true) and
			/// NullableMatchFilter(false) fail.
			/// </summary>
			public SetNullableAction(bool? nullableValue) : base(new NullableState { nullableValue = nullableValue }.ApplyNullable) { }
			private sealed class NullableState
			{
				public bool? nullableValue;

				public void ApplyNullable(RuleContext context)
				{
					context.GetState().Succeeded = nullableValue;
				}
			}
		}

		protected sealed partial class IncrementBAction : GatedPredicateNode<RuleContext>
		{
			public IncrementBAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				SyncStatus state = context.GetState();
				state.Attempts = state.Attempts + 1;
			}
		}

		protected sealed partial class IncrementCAction : GatedPredicateNode<RuleContext>
		{
			public IncrementCAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				SyncStatus state = context.GetState();
				state.Limit = state.Limit + 1;
			}
		}

		protected sealed partial class ResetCountAction : GatedPredicateNode<RuleContext>
		{
			public ResetCountAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				context.GetState().Limit = 0;
			}
		}

		protected sealed partial class SetFlagAction : GatedPredicateNode<RuleContext>
		{
			public SetFlagAction(bool flagValue) : base(new FlagState { flagValue = flagValue }.ApplyFlag) { }
			private sealed class FlagState
			{
				public bool flagValue;

				public void ApplyFlag(RuleContext context)
				{
					// Writes IsLoading, which ActiveFilter reads.
					context.GetState().IsLoading = flagValue;
				}
			}
		}

		protected sealed partial class ReportAction : ActionRule<RuleContext>
		{
			public ReportAction(bool reportFlag) : base(new ReportState { reportFlag = reportFlag }.ReportWithFlag) { }
			private sealed class ReportState
			{
				public bool reportFlag;

				public void ReportWithFlag(RuleContext context)
				{
					// Passes reportFlag and a callback to the state's Refresh. Whenever the
					// callback is invoked, it dispatches an ExtendedRequest that uses the handler
					// supplied by Refresh as its Context.
					context.GetState().Refresh(reportFlag, handler =>
						context.GetSession().GetDispatcher().Dispatch(new ExtendedRequest
						{
							Target = context.GetState(),
							Origin = context.GetBuilder(),
							Context = handler
						}));
				}
			}
		}

		protected sealed partial class ResetStateAction : ActionRule<RuleContext>
		{
			public ResetStateAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				// Calls Start on the state; this is the reset step on the StopEvent and SkipEvent
				// paths.
				context.GetState().Start();
			}
		}

		protected sealed partial class ToggleFlagAction : GatedPredicateNode<RuleContext>
		{
			public ToggleFlagAction(bool toggleValue) : base(new ToggleState { toggleValue = toggleValue }.ApplyToggle) { }
			private sealed class ToggleState
			{
				public bool toggleValue;

				public void ApplyToggle(RuleContext context)
				{
					// True clears the key and false commits; a given instance does only one of the
					// two.
					if (toggleValue)
					{
						context.GetState().ClearKey();
						return;
					}
					context.GetState().Commit();
				}
			}
		}

		protected sealed partial class NotifyAction : ActionRule<RuleContext>
		{
			public NotifyAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				// Same request as in ReportAction's callback, but with no Context, and it is
				// dispatched immediately.
				context.GetSession().GetDispatcher().Dispatch(new ExtendedRequest
				{
					Target = context.GetState(),
					Origin = context.GetBuilder()
				});
			}
		}

		protected sealed partial class BooleanGateFilter : ConditionalNode<RuleContext>
		{
			public BooleanGateFilter(RuleNode<RuleContext> whenTrue, RuleNode<RuleContext> whenFalse) : base(Matches, whenTrue, whenFalse) { }
			private static bool Matches(RuleContext context)
			{
				// Reads IsDirty from the Notifier's current archive each time the node is
				// evaluated.
				return context.GetSession().GetServices().Get<Notifier>().Current().IsDirty();
			}
		}

		protected sealed partial class BooleanGateNegFilter : ConditionalNode<RuleContext>
		{
			public BooleanGateNegFilter(RuleNode<RuleContext> whenTrue, RuleNode<RuleContext> whenFalse) : base(Matches, whenTrue, whenFalse) { }
			private static bool Matches(RuleContext context)
			{
				// Tests HasMixedLabels as it is; no negation is applied here.
				return context.GetSession().GetServices().Get<Notifier>().Current().HasMixedLabels();
			}
		}

		protected sealed partial class SetPickAction : ActionRule<RuleContext>
		{
			public SetPickAction(SendStatus pick) : base(new PickState { pick = pick }.ApplyPick) { }
			private sealed class PickState
			{
				public SendStatus pick;

				public void ApplyPick(RuleContext context)
				{
					// Removes the archive entries with the given SendStatus rather than setting a
					// value.
					context.GetSession().GetServices().Get<Notifier>().Current().RemoveEntries(pick);
				}
			}
		}

		protected sealed partial class SaveAction : ActionRule<RuleContext>
		{
			public SaveAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				// The callback does not read success. Any completion sets IsPaused and stores the
				// error it receives.
				context.GetSession().GetDispatcher().Dispatch(new ErrorCallbackRequest
				{
					Callback = (success, error) =>
					{
						context.GetState().IsPaused = true;
						context.GetState().LastError = error;
					}
				});
			}
		}

		protected sealed partial class CreateDefaultAction : ActionRule<RuleContext>
		{
			public CreateDefaultAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				// Dispatches a FlushRequest and does nothing else; no state changes here.
				context.GetSession().GetDispatcher().Dispatch(new Messages.FlushRequest());
			}
		}

		protected sealed partial class SetPickNoneAction : ActionRule<RuleContext>
		{
			public SetPickNoneAction(SendStatus pickValue) : base(new PickNoneState { pickValue = pickValue }.ApplyPickNone) { }
			private sealed class PickNoneState
			{
				public SendStatus pickValue;

				public void ApplyPickNone(RuleContext context)
				{
					// Picking is switched off first, then the mode is set to the given SendStatus,
					// as two separate requests.
					context.GetSession().GetDispatcher().Dispatch(new ToggleRequest { Enabled = false });
					context.GetSession().GetDispatcher().Dispatch(new SetModeRequest { Mode = pickValue });
				}
			}
		}

		protected sealed partial class ReloadAction : ActionRule<RuleContext>
		{
			public ReloadAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				// The reloaded argument is not read. When the callback fires, it dispatches an
				// ExtendedRequest for the same state and builder.
				context.GetSession().GetDispatcher().Dispatch(new CallbackRequest
				{
					Callback = reloaded =>
						context.GetSession().GetDispatcher().Dispatch(new ExtendedRequest
						{
							Target = context.GetState(),
							Origin = context.GetBuilder()
						})
				});
			}
		}

		protected sealed partial class RefreshAction : ActionRule<RuleContext>
		{
			public RefreshAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				context.GetSession().GetDispatcher().Dispatch(new ResultCallbackRequest
				{
					Callback = (refreshed, record) =>
					{
						// Only the Committed entry is requested. A non-null record marks the state
						// cancelled and becomes Current, while null sets IsCancelled to false.
						// After the callback, cancelSwitch in DefaultPipeline therefore sees true
						// or false rather than null.
						context.GetState().IsCancelled = record != null;
						context.GetState().Current = record;
						context.GetSession().GetDispatcher().Dispatch(new ExtendedRequest
						{
							Target = context.GetState(),
							Origin = context.GetBuilder()
						});
					},
					Mode = SendStatus.Committed
				});
			}
		}

		protected sealed partial class PickTwoAction : ActionRule<RuleContext>
		{
			public PickTwoAction() : base(Apply) { }
			private static void Apply(RuleContext context)
			{
				SettingsArchive archive = context.GetSession().GetServices().Get<Notifier>().Current();
				// Current gets the Committed entry and Pending gets the Pending entry, the pair
				// that ApplyModeAction later passes to Raise.
				context.GetState().Current = archive.FindEntry(SendStatus.Committed);
				context.GetState().Pending = archive.FindEntry(SendStatus.Pending);
			}
		}

		protected sealed partial class ApplyModeAction : ActionRule<RuleContext>
		{
			public ApplyModeAction(SyncNotice mode) : base(new ModeState { mode = mode }.ApplyMode) { }
			private sealed class ModeState
			{
				public SyncNotice mode;

				public void ApplyMode(RuleContext context)
				{
					// Raise receives Pending before Current. Each callback invocation dispatches
					// an ExtendedRequest that carries the handler as its Context.
					context.GetSession().GetServices().Get<Notifier>().Raise(mode, handler =>
						context.GetSession().GetDispatcher().Dispatch(new ExtendedRequest
						{
							Target = context.GetState(),
							Origin = context.GetBuilder(),
							Context = handler
						}), context.GetState().Pending, context.GetState().Current);
				}
			}
		}
	}
}
