/*
 * Each Handle call becomes a PolicyContext holding the payload and the entity as MapItem and as
 * TimedNode. That context runs through a rule tree, which a subclass builds once via BuildPipeline
 * and keeps in cachedPipeline. The nested node types are the pieces of that tree: predicates
 * compare the context's tick with stored tick fields or test the payload's event type, and steps
 * rewrite those fields or pass commands and requests to the Command set by SetContext. Many steps
 * stamp a field with the current tick after acting, and their predicate tests that field for 0, so
 * a stamp stays in force until the field is cleared. The Command must be set before Handle reaches
 * a step that reads it.
 */
using System;
using System.Collections.Generic;

using Algorithms;
using AnimationData;
using App.Threading;
using Behaviors;
using Commands;
using Core;
using Handlers;
using Logging;
using Messages;
using Models;
using Nodes;

namespace Sessions {
  internal abstract partial class TickRuleBase : IRequestHandler {
    /// <summary>
    /// Handle builds this lazily from BuildPipeline and reuses it on later calls. Because it is
    /// protected, a subclass can set it back to null so that the next Handle rebuilds it.
    /// </summary>
    protected RuleNode<PolicyContext> cachedPipeline;
    /// <summary>
    /// This is the target of every command and request the nested steps create. Steps read it
    /// through GetContext each time they run, so it does not have to exist when the pipeline is
    /// built.
    /// </summary>
    private Command command;

    /// <summary>
    /// Handle calls this only while cachedPipeline is null. The returned nodes keep a reference to
    /// this owner so that they can reach GetContext later.
    /// </summary>
    public abstract RuleNode<PolicyContext> BuildPipeline();

    public Command GetContext() {
      return command;
    }

    internal void SetContext(Command value) {
      command = value;
    }

    /// <summary>
    /// A fresh PolicyContext is built on every call, so payload and stats never carry over between
    /// calls except through the MapItem fields the steps write. An entity that is not a MapItem or
    /// not a TimedNode gives null for that slot, because the as operator yields null instead of
    /// throwing.
    /// </summary>
    public virtual void Handle(Host host, Entity entity, Context payload = null) {
      PolicyContext state = new PolicyContext();
      state.SetPayload(payload);
      state.SetStats(entity as MapItem);
      state.SetChannelState(entity as TimedNode);

      // The first call pays for BuildPipeline, and later calls on the same instance reuse the same
      // tree.
      if (null == cachedPipeline) {
        cachedPipeline = BuildPipeline();
      }
      cachedPipeline.Execute(state);
    }

    /// <summary>
    /// There are two children in order. The first wraps the clear, add and direction steps in
    /// ThresholdReachedCheck, and the second carries the fixed ErrorCode.il direction. The validate
    /// argument is forwarded to StatusAddStep, which copies it into the Validate field of its
    /// commands.
    /// </summary>
    protected sealed class DefaultPipelineFactory : CompositeSelector<PolicyContext> {
      public DefaultPipelineFactory(TickRuleBase owner, ErrorCode direction, bool validate = true) : base(new RuleNode<PolicyContext>[] {
        new ThresholdReachedCheck(owner, new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] {
          new ClearStatusStep(owner),
          new StatusAddStep(owner, validate),
          new DirectionStep(owner, direction)
        })),
        new DirectionStep(owner, ErrorCode.il)
      }) { }
    }

    protected sealed partial class NoPendingCheck : FilterNode<PolicyContext> {
      /// <summary>
      /// The predicate is true only when health is exactly 0. ClearStatusStep writes the begin time
      /// into health, so after that step the predicate is true only if the begin time was 0.
      /// </summary>
      public NoPendingCheck(RuleNode<PolicyContext> child) : base(IsHealthEmpty, child) { }
      private static bool IsHealthEmpty(PolicyContext context) {
        return 0L == context.GetStats().GetHealth();
      }
    }

    protected sealed partial class ThresholdReachedCheck : FilterNode<PolicyContext> {
      public ThresholdReachedCheck(TickRuleBase owner, RuleNode<PolicyContext> child) : base(IsThresholdReached, child) { }
      /// <summary>
      /// The comparison is inclusive: with ticks at 5,000 and a begin time of 5,000 the predicate
      /// is already true. An unset begin time of 0 makes it true for any non-negative tick.
      /// </summary>
      private static bool IsThresholdReached(PolicyContext context) {
        return context.GetTicks() >= context.GetStats().GetBeginTime();
      }
    }

    protected sealed partial class PositiveJCheck : ConditionalNode<PolicyContext> {
      /// <summary>
      /// Only the begin time decides the result: a value of 0 or below makes the predicate false.
      /// </summary>
      public PositiveJCheck(RuleNode<PolicyContext> whenTrue, RuleNode<PolicyContext> whenFalse) : base(IsBeginTimeSet, whenTrue, whenFalse) { }
      private static bool IsBeginTimeSet(PolicyContext context) {
        return 0L < context.GetStats().GetBeginTime();
      }
    }

    protected sealed partial class RecalculateExpiryStep : ActionRule<PolicyContext> {
      public RecalculateExpiryStep() : base(Recalculate) { }
      private static void Recalculate(PolicyContext context) {
        // Expiry is now plus Opacity seconds. With Opacity = 30 that is 300,000,000 ticks (100 ns each)
        // ahead. AddSeconds throws if the result leaves the DateTime range.
        DateTime expiry = new DateTime(context.GetTicks()).AddSeconds((double)context.GetStats().GetFootprint().Opacity);
        context.GetStats().SetBonus(expiry.Ticks);
        // Bonus2 is recomputed only when path nodes exist and Enumerables.a over IsRegular returns
        // true. Otherwise bonus2 keeps its old value, while the bonus above has already been
        // rewritten.
        if (0 < context.GetStats().GetPathNodes().Count) {
          BoundCollection<MapItem> nodes = context.GetStats().GetPathNodes();
          if (Enumerables.a<MapItem>(nodes, new Func<MapItem, bool>(IsRegular))) {
            MapItem stats = context.GetStats();
            BoundCollection<MapItem> pathNodes = context.GetStats().GetPathNodes();
            // The nodes are filtered with IsRegular through Enumerables.H. Each remaining node
            // then supplies its GetBonus2 value to Enumerables.a, and that result becomes the
            // item's own bonus2.
            IEnumerable<MapItem> regular = Enumerables.H<MapItem>(pathNodes, new Func<MapItem, bool>(IsRegular));
            stats.SetBonus2(Enumerables.a<MapItem>(regular, new Func<MapItem, long>(GetBonusValue)));
          }
        }
      }

      /// <summary>
      /// This is true for every category except jC and jL, which makes it the exact negation of
      /// IsExcluded in ClearStatusStep. The cast to ModelEntity throws InvalidCastException when a
      /// footprint is of another type.
      /// </summary>
      private static bool IsRegular(MapItem node) {
        return ((ModelEntity)node.GetFootprint()).Category != ShortcutKey.jC && !(((ModelEntity)node.GetFootprint()).Category == ShortcutKey.jL);
      }

      private static long GetBonusValue(MapItem node) {
        return node.GetBonus2();
      }
    }

    protected sealed partial class ReduceExpiryStep : GatedPredicateNode<PolicyContext> {
      /// <summary>
      /// The predicate tests for a ProgressEvent payload, which is the type Reduce then casts with
      /// as before reading Multiplier.
      /// </summary>
      public ReduceExpiryStep() : base(IsProgressEvent, Reduce) { }
      private static bool IsProgressEvent(PolicyContext context) {
        return context.HasPayloadOf<ProgressEvent>();
      }

      private static void Reduce(PolicyContext context) {
        float seconds = context.GetStats().GetFootprint().Opacity * (context.GetPayload() as ProgressEvent).Multiplier;
        // Moves the time earlier by seconds but never before the current tick. With Opacity = 60 and
        // Multiplier = 0.5 it moves 30 s earlier, and a time only 10 s ahead is clamped to now.
        long ticks = new DateTime(context.GetStats().GetBeginTime()).AddSeconds((double)(seconds * -1f)).Ticks;
        context.GetStats().SetBonus(Math.Max(ticks, context.GetTicks()));
        MapItem stats = context.GetStats();
        // The slot rises by one on every call to Reduce, however far the time moved.
        stats.SetSlot(stats.GetSlot() + 1u);
      }
    }

    protected sealed partial class ClearStatusStep : ActionRule<PolicyContext> {
      /// <summary>
      /// A small gate object holds the owner, and its RunGate becomes the action, so the step
      /// reaches GetContext only when it runs.
      /// </summary>
      public ClearStatusStep(TickRuleBase owner) : base(new StatusGate { owner = owner }.RunGate) { }
      private sealed class StatusGate {
        public TickRuleBase owner;

        public void RunGate(PolicyContext context) {
          // Health takes the begin time first, and neither the release command nor the early
          // return below undoes that write.
          context.GetStats().SetHealth(context.GetStats().GetBeginTime());
          owner.GetContext().A(new ReleaseItemCommand { Item = context.GetStats() });
          // With no path nodes, the penalty and bonus2 are always set to the begin time. With path
          // nodes, they are set only when Enumerables.A over IsExcluded returns true; a false
          // result returns early and leaves both unchanged.
          if (context.GetStats().GetPathNodes().Count != 0) {
            BoundCollection<MapItem> nodes = context.GetStats().GetPathNodes();
            if (!Enumerables.A<MapItem>(nodes, new Func<MapItem, bool>(IsExcluded))) {
              return;
            }
          }
          context.GetStats().SetPenalty(context.GetStats().GetBeginTime());
          context.GetStats().SetBonus2(context.GetStats().GetBeginTime());
        }

        private static bool IsExcluded(MapItem node) {
          return ((ModelEntity)node.GetFootprint()).Category == ShortcutKey.jC || ((ModelEntity)node.GetFootprint()).Category == ShortcutKey.jL;
        }
      }
    }

    protected sealed partial class ItemCountStep : GatedPredicateNode<PolicyContext> {
      /// <summary>
      /// The predicate tests delay for 0, and CollectDrops stamps delay with the current tick, so
      /// after it runs the predicate stays false until delay is written back to 0. A current tick
      /// of 0 would leave the stamp at 0 and the predicate true.
      /// </summary>
      public ItemCountStep(TickRuleBase owner) : base(IsDelayEmpty, new DropCollector { owner = owner }.CollectDrops) { }
      private static bool IsDelayEmpty(PolicyContext context) {
        return 0L == context.GetStats().GetDelay();
      }

      private sealed class DropCollector {
        public TickRuleBase owner;

        public void CollectDrops(PolicyContext context) {
          // The command is issued only when ResolveChildren() returns entries. The stamp below
          // happens either way, so an empty list does not reopen the gate.
          if (0 < context.GetStats().GetFootprint().ResolveChildren().Count) {
            owner.GetContext().A(new AddItemsCommand { Entries = context.GetStats().GetFootprint().ResolveChildren(), Ratio = 1f, Item = context.GetStats() });
          }
          context.GetStats().SetDelay(context.GetTicks());
        }
      }
    }

    protected sealed partial class StatusAddStep : GatedPredicateNode<PolicyContext> {
      /// <summary>
      /// flagValue is copied into the Validate field of both AddItemsCommands. The predicate tests
      /// duration for 0, and CollectStatuses stamps duration with the current tick.
      /// </summary>
      public StatusAddStep(TickRuleBase owner, bool flagValue) : base(IsDurationEmpty, new StatusCollector { owner = owner, flagValue = flagValue }.CollectStatuses) { }
      private static bool IsDurationEmpty(PolicyContext context) {
        return 0L == context.GetStats().GetDuration();
      }

      private sealed class StatusCollector {
        public TickRuleBase owner;
        public bool flagValue;

        public void CollectStatuses(PolicyContext context) {
          // The ResolveTargets() list is sent first. The ResolveRefs() list follows with Overwrite set.
          if (0 < context.GetStats().GetFootprint().ResolveTargets().Count) {
            owner.GetContext().A(new AddItemsCommand { Entries = context.GetStats().GetFootprint().ResolveTargets(), Ratio = 1f, Item = context.GetStats(), Validate = flagValue });
          }
          if (0 < context.GetStats().GetFootprint().ResolveRefs().Count) {
            owner.GetContext().A(new AddItemsCommand { Entries = context.GetStats().GetFootprint().ResolveRefs(), Ratio = 1f, Item = context.GetStats(), Validate = flagValue, Overwrite = true });
          }
          context.GetStats().SetDuration(context.GetTicks());
        }
      }
    }

    /// <summary>
    /// The whole branch sits behind PositiveStaminaCheck. Inside it, an ErrorEvent child is listed
    /// first, and its StaminaResetStep writes 0 to the end time. The other child runs
    /// ReduceStaminaStep and then a selector: StaminaReachedCheck wraps direction in, the extra
    /// grant and the cost sync, and direction iN is the second child.
    /// </summary>
    protected sealed class FullPipeline : PredicateNode<PolicyContext> {
      public FullPipeline(TickRuleBase owner) : base(new PositiveStaminaCheck(owner, new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] {
        new HasJSCheck(new StaminaResetStep(owner)),
        new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] {
          new ReduceStaminaStep(owner),
          new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] {
            new StaminaReachedCheck(owner, new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] {
              new DirectionStep(owner, ErrorCode.@in),
              new ExtraItemStep(owner),
              new StaminaSyncStep(owner)
            })),
            new DirectionStep(owner, ErrorCode.iN)
          })
        })
      }))) { }
    }

    protected sealed class ShortPipeline : PredicateNode<PolicyContext> {
      /// <summary>
      /// Behind an ErrorEvent check, the end time moves to now plus Scale, the group items are
      /// granted, and direction iN is requested, in that order. In StandardTickRule this pipeline
      /// follows FullPipeline, whose ErrorEvent child writes 0 to the end time instead.
      /// </summary>
      public ShortPipeline(TickRuleBase owner) : base(new HasJSCheck(new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] {
        new ExpiryAdvanceStep(owner),
        new GroupItemStep(owner),
        new DirectionStep(owner, ErrorCode.iN)
      }))) { }
    }

    protected sealed partial class NoStaminaCheck : FilterNode<PolicyContext> {
      /// <summary>
      /// The predicate is true while cost is 0. StaminaSyncStep is the step that copies the end
      /// time into cost.
      /// </summary>
      public NoStaminaCheck(RuleNode<PolicyContext> child) : base(IsCostEmpty, child) { }
      private static bool IsCostEmpty(PolicyContext context) {
        return 0L == context.GetStats().GetCost();
      }
    }

    protected sealed partial class StaminaReachedCheck : FilterNode<PolicyContext> {
      public StaminaReachedCheck(TickRuleBase owner, RuleNode<PolicyContext> child) : base(IsEndReached, child) { }
      private static bool IsEndReached(PolicyContext context) {
        // The comparison is inclusive, as in ThresholdReachedCheck. ReduceStaminaStep floors the
        // end time at the current tick, so a reduction past now leaves the end time equal to the
        // tick, which this predicate accepts.
        return context.GetTicks() >= context.GetStats().GetEndTime();
      }
    }

    protected sealed partial class PositiveStaminaCheck : FilterNode<PolicyContext> {
      public PositiveStaminaCheck(TickRuleBase owner, RuleNode<PolicyContext> child) : base(IsEndTimeSet, child) { }
      private static bool IsEndTimeSet(PolicyContext context) {
        // A value of 0 marks an unset end time, so the 0 written by StaminaResetStep makes this
        // predicate false on later calls.
        return 0L < context.GetStats().GetEndTime();
      }
    }

    protected sealed partial class ExpiryAdvanceStep : ActionRule<PolicyContext> {
      public ExpiryAdvanceStep(TickRuleBase owner) : base(Advance) { }
      private static void Advance(PolicyContext context) {
        // The end time becomes now plus Scale seconds. With Scale = 5 that is 50,000,000 ticks ahead.
        DateTime endTime = new DateTime(context.GetTicks()).AddSeconds((double)context.GetStats().GetFootprint().Scale);
        context.GetStats().SetEndTime(endTime.Ticks);
      }
    }

    protected sealed partial class ReduceStaminaStep : GatedPredicateNode<PolicyContext> {
      public ReduceStaminaStep(TickRuleBase owner) : base(IsProgressEvent, Reduce) { }
      private static bool IsProgressEvent(PolicyContext context) {
        return context.HasPayloadOf<ProgressEvent>();
      }

      private static void Reduce(PolicyContext context) {
        // This has the same shape as ReduceExpiryStep but works on the end time and Scale. With
        // Scale = 10 and Multiplier = 0.3, the end time moves about 3 s (30,000,000 ticks)
        // earlier, floored at the current tick.
        float seconds = context.GetStats().GetFootprint().Scale * (context.GetPayload() as ProgressEvent).Multiplier;
        long ticks = new DateTime(context.GetStats().GetEndTime()).AddSeconds((double)(seconds * -1f)).Ticks;
        context.GetStats().SetEndTime(Math.Max(ticks, context.GetTicks()));
        MapItem stats = context.GetStats();
        // The stage rises by one on every call to Reduce, however far the end time moved.
        stats.SetStage(stats.GetStage() + 1u);
      }
    }

    protected sealed partial class StaminaResetStep : ActionRule<PolicyContext> {
      public StaminaResetStep(TickRuleBase owner) : base(Reset) { }
      private static void Reset(PolicyContext context) {
        // Writing 0 returns the end time to the unset value that PositiveStaminaCheck's predicate
        // rejects.
        context.GetStats().SetEndTime(0L);
      }
    }

    protected sealed partial class StaminaSyncStep : ActionRule<PolicyContext> {
      public StaminaSyncStep(TickRuleBase owner) : base(Sync) { }
      private static void Sync(PolicyContext context) {
        // Once this runs with a positive end time, cost becomes nonzero, which makes
        // NoStaminaCheck's predicate false.
        context.GetStats().SetCost(context.GetStats().GetEndTime());
      }
    }

    protected sealed partial class GroupItemStep : GatedPredicateNode<PolicyContext> {
      /// <summary>
      /// The predicate tests progress for 0. ShortPipeline places this step after
      /// ExpiryAdvanceStep, so the end time is already moved when the group entries are passed.
      /// </summary>
      public GroupItemStep(TickRuleBase owner) : base(IsProgressEmpty, new GroupCollector { owner = owner }.CollectGroup) { }
      private static bool IsProgressEmpty(PolicyContext context) {
        return 0L == context.GetStats().GetProgress();
      }

      private sealed class GroupCollector {
        public TickRuleBase owner;

        public void CollectGroup(PolicyContext context) {
          if (0 < context.GetStats().GetFootprint().ResolveSources().Count) {
            owner.GetContext().A(new AddItemsCommand { Entries = context.GetStats().GetFootprint().ResolveSources(), Ratio = 1f, Item = context.GetStats() });
          }
          // Progress is stamped even when ResolveSources() is empty, so the group grant is not retried.
          context.GetStats().SetProgress(context.GetTicks());
        }
      }
    }

    protected sealed partial class ExtraItemStep : GatedPredicateNode<PolicyContext> {
      /// <summary>
      /// This step sits only inside FullPipeline's reached branch, after direction in. Its
      /// predicate tests cooldown for 0, and CollectExtra passes the ResolveGroups() entries before
      /// stamping cooldown.
      /// </summary>
      public ExtraItemStep(TickRuleBase owner) : base(IsCooldownEmpty, new ExtraCollector { owner = owner }.CollectExtra) { }
      private static bool IsCooldownEmpty(PolicyContext context) {
        return 0L == context.GetStats().GetCooldown();
      }

      private sealed class ExtraCollector {
        public TickRuleBase owner;

        public void CollectExtra(PolicyContext context) {
          if (0 < context.GetStats().GetFootprint().ResolveGroups().Count) {
            owner.GetContext().A(new AddItemsCommand { Entries = context.GetStats().GetFootprint().ResolveGroups(), Ratio = 1f, Item = context.GetStats() });
          }
          // Cooldown is stamped even when ResolveGroups() is empty, so the extra grant is not retried.
          context.GetStats().SetCooldown(context.GetTicks());
        }
      }
    }

    protected sealed class SimplePipeline : PredicateNode<PolicyContext> {
      /// <summary>
      /// Behind a PauseEvent check, this requests resource mode iR through ResourceStep, whose
      /// predicate is false when the container already holds iR.
      /// </summary>
      public SimplePipeline(TickRuleBase owner) : base(new HasQuestCheck(new ResourceStep(owner, Mode.iR))) { }
    }

    protected sealed class ComplexPipeline : PredicateNode<PolicyContext> {
      /// <summary>
      /// Two conditions wrap the step: the container must equal iR, and the payload must be a
      /// ResumeEvent. The step itself targets mode iq.
      /// </summary>
      public ComplexPipeline(TickRuleBase owner) : base(new ResourceMatchCheck(owner, Mode.iR, new HasJqCheck(new ResourceStep(owner, Mode.iq)))) { }
    }

    protected sealed partial class ReadyStateCheck : FilterNode<PolicyContext> {
      public ReadyStateCheck(RuleNode<PolicyContext> child) : base(IsReady, child) { }
      private static bool IsReady(PolicyContext context) {
        // The cast to QuantifiedNode throws InvalidCastException when the stats object is not one;
        // otherwise GetKind's result is the predicate as is.
        return ((QuantifiedNode)context.GetStats()).GetKind();
      }
    }

    protected sealed partial class HasJoCheck : FilterNode<PolicyContext> {
      public HasJoCheck(RuleNode<PolicyContext> child) : base(IsStartEvent, child) { }
      private static bool IsStartEvent(PolicyContext context) {
        return context.HasPayloadOf<StartEvent>();
      }
    }

    protected sealed partial class HasJpCheck : FilterNode<PolicyContext> {
      public HasJpCheck(RuleNode<PolicyContext> child) : base(IsStopEvent, child) { }
      private static bool IsStopEvent(PolicyContext context) {
        return context.HasPayloadOf<StopEvent>();
      }
    }

    protected sealed partial class HasJSCheck : FilterNode<PolicyContext> {
      /// <summary>
      /// FullPipeline and ShortPipeline share this check. Only the payload's type decides the
      /// result, not its contents.
      /// </summary>
      public HasJSCheck(RuleNode<PolicyContext> child) : base(IsErrorEvent, child) { }
      private static bool IsErrorEvent(PolicyContext context) {
        return context.HasPayloadOf<ErrorEvent>();
      }
    }

    protected sealed partial class HasQuestCheck : FilterNode<PolicyContext> {
      public HasQuestCheck(RuleNode<PolicyContext> child) : base(IsPauseEvent, child) { }
      private static bool IsPauseEvent(PolicyContext context) {
        return context.HasPayloadOf<PauseEvent>();
      }
    }

    protected sealed partial class HasJqCheck : FilterNode<PolicyContext> {
      public HasJqCheck(RuleNode<PolicyContext> child) : base(IsResumeEvent, child) { }
      private static bool IsResumeEvent(PolicyContext context) {
        return context.HasPayloadOf<ResumeEvent>();
      }
    }

    protected sealed partial class DirectionStep : GatedPredicateNode<PolicyContext> {
      /// <summary>
      /// The public constructor builds one gate and forwards it to the private constructor, so the
      /// predicate and the action are bound to the same owner and direction.
      /// </summary>
      public DirectionStep(TickRuleBase owner, ErrorCode direction) : this(new DirectionGate { owner = owner, direction = direction }) { }
      private DirectionStep(DirectionGate gate) : base(gate.IsDirectionChanged, gate.SendDirection) { }
      private sealed class DirectionGate {
        public TickRuleBase owner;
        public ErrorCode direction;

        public bool IsDirectionChanged(PolicyContext context) {
          // The predicate is false when GetNode() already equals this code, so a ReplaceRequest is
          // built only for a code the item does not yet hold.
          return direction != context.GetStats().GetNode();
        }

        public void SendDirection(PolicyContext context) {
          owner.GetContext().A(new ReplaceRequest { Target = context.GetStats(), Options = direction });
        }
      }
    }

    protected sealed partial class ResourceStep : GatedPredicateNode<PolicyContext> {
      public ResourceStep(TickRuleBase owner, Mode resource) : this(new ResourceGate { owner = owner, resource = resource }) { }
      private ResourceStep(ResourceGate gate) : base(gate.IsResourceChanged, gate.SendResource) { }
      private sealed class ResourceGate {
        public TickRuleBase owner;
        public Mode resource;

        public bool IsResourceChanged(PolicyContext context) {
          // This mirrors DirectionGate, using the container and Mode instead of the node and
          // ErrorCode, and its action passes an InsertRequest.
          return resource != context.GetStats().GetContainer();
        }

        public void SendResource(PolicyContext context) {
          owner.GetContext().A(new InsertRequest { Target = context.GetStats(), Options = resource });
        }
      }
    }

    protected sealed partial class ResourceMatchCheck : FilterNode<PolicyContext> {
      public ResourceMatchCheck(TickRuleBase owner, Mode expectedResource, RuleNode<PolicyContext> child) : base(new ResourceMatcher { expectedResource = expectedResource }.MatchesResource, child) { }
      private sealed class ResourceMatcher {
        public Mode expectedResource;

        public bool MatchesResource(PolicyContext context) {
          // This uses Equals instead of != but reads the same container value that ResourceGate
          // compares.
          return context.GetStats().GetContainer().Equals(expectedResource);
        }
      }
    }

    protected sealed partial class EnabledCheck : FilterNode<PolicyContext> {
      public EnabledCheck(TickRuleBase owner, RuleNode<PolicyContext> child) : base(IsEnabled, child) { }
      private static bool IsEnabled(PolicyContext context) {
        return context.GetStats().GetBonus();
      }
    }

    protected sealed partial class NotifyStep : ActionRule<PolicyContext> {
      public NotifyStep(TickRuleBase owner) : base(new NotifyWorker { owner = owner }.SendNotification) { }
      private sealed class NotifyWorker {
        public TickRuleBase owner;

        public void SendNotification(PolicyContext context) {
          // Each run passes the stats item as the Job of a new JobCancelRequest.
          owner.GetContext().A(new JobCancelRequest { Job = context.GetStats() });
        }
      }
    }

    protected sealed partial class ItemGrantStep : ActionRule<PolicyContext> {
      public ItemGrantStep(TickRuleBase owner) : base(new GrantWorker { owner = owner }.GrantItems) { }
      private sealed class GrantWorker {
        public TickRuleBase owner;

        /// <summary>
        /// Nothing happens unless the item has path nodes. The worker looks up components of
        /// category JN in the footprint owner's registry and picks one with Enumerables.C and
        /// MatchesBundle. It then picks a SecondaryItem from the parent's Counters() with
        /// MatchesRule; when either pick comes back null, no request is made.
        /// </summary>
        public void GrantItems(PolicyContext context) {
          // The filter and result objects hold this worker and this call's context, so the
          // callback handed over below can still reach them after GrantItems returns.
          GrantFilter filter = new GrantFilter();
          filter.worker = this;
          filter.target = context;
          if (0 < filter.target.GetStats().GetPathNodes().Count) {
            ICollection<Component2> components = ((EntityRegistry<Component2>)((ModelEntity)filter.target.GetStats().GetFootprint()).GetOwner().Section12()).FindByCategory(ShortcutKey.JN);
            Component2 component = Enumerables.C<Component2>(components, new Func<Component2, bool>(filter.MatchesBundle));
            if (null != component) {
              GrantResult result = new GrantResult();
              result.filter = filter;
              result.grantWorker = this;
              NeListDescriptor17 rules = ((MessageBase)filter.target.GetStats()).GetParent().Counters();
              result.rule = Enumerables.C<SecondaryItem>(rules, new Func<SecondaryItem, bool>(filter.MatchesRule));
              if (null != result.rule) {
                ItemRequest request = new ItemRequest();
                // Priority -1 and the component are fixed. The reply comes back through OnGranted,
                // not as a return value.
                request.Priority = -1;
                request.Item = component;
                request.Callback = result.OnGranted;
                owner.GetContext().A(request);
              }
            }
          }
        }

        private sealed class GrantFilter {
          public GrantWorker worker;
          public PolicyContext target;

          public bool MatchesBundle(Component2 component) {
            // This matches a component whose children include this item's footprint cast to
            // RequirementNode. The cast throws InvalidCastException for any other footprint type.
            return component.Children().Contains((RequirementNode)target.GetStats().GetFootprint());
          }

          public bool MatchesRule(SecondaryItem item) {
            return item.Contains2((QuantifiedNode)target.GetStats());
          }
        }

        private sealed class GrantResult {
          public GrantFilter filter;
          public GrantWorker grantWorker;
          public SecondaryItem rule;

          /// <summary>
          /// This places the unit passed to the callback at the chosen rule for the same stats
          /// item, with persist set. filter.target is the PolicyContext of the Handle call that
          /// asked for the grant.
          /// </summary>
          public void OnGranted(Unit unit) {
            grantWorker.owner.GetContext().A(new PlaceRequest { source = unit, location = rule, target = filter.target.GetStats(), persist = true });
          }
        }
      }
    }
  }
}
