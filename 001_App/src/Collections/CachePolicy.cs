/*
 * Supplies the node classes that CachePolicy subclasses put into their pipelines. These are checks
 * that test the channel state and either guard a child or pick between two branches, action rules
 * that write timers and counters on that state, and prebuilt trees made from both. Every node
 * works through the TimedNode that PolicyContext.GetChannelState returns, so what one node writes
 * is what nodes evaluated afterwards read. Instants are DateTime tick counts compared with
 * context.GetTicks(). Intervals are the parent's Opacity2 or the kind's Offset, in seconds.
 */
namespace Collections {
    using Algorithms;
    using AnimationData;
    using App.Core;
    using App.Threading;
    using Behaviors;
    using Commands;
    using Core;
    using Nodes;
    using Sessions;
    using System;

    internal abstract partial class CachePolicy : TickRuleBase {
        protected CachePolicy() {
        }

        /// <summary>
        /// A selector of two children. The first is a ThresholdReachedCheck guarding a sequence
        /// that clears status, adds status with processAnyway, resets progress through ResetFPolicy
        /// and sets the given direction. The second is an ErrorCode.il direction step.
        /// </summary>
        private sealed class DefaultStalePolicy : CompositeSelector<PolicyContext> {
            // Methods
            public DefaultStalePolicy(CachePolicy owner, ErrorCode action, bool processAnyway = true) : base(new RuleNode<PolicyContext>[] { new TickRuleBase.ThresholdReachedCheck(owner, new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.ClearStatusStep(owner), 
                new TickRuleBase.StatusAddStep(owner, processAnyway), new ResetFPolicy(owner), new TickRuleBase.DirectionStep(owner, action) })), new TickRuleBase.DirectionStep(owner, ErrorCode.il) })
            {
            }
        }

        protected sealed class StaleCheckPolicy : PredicateNode<PolicyContext> {
            // Methods
            public StaleCheckPolicy(CachePolicy owner) : base(new TickRuleBase.PositiveStaminaCheck(owner, new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { 
                new TickRuleBase.HasJSCheck(new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.StaminaResetStep(owner), new ModeUpdater(owner, ModeUpdater.UpdateMode.None) })), 
                new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.ReduceStaminaStep(owner), new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.StaminaReachedCheck(owner, new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.DirectionStep(owner, ErrorCode.@in), 
                    new TickRuleBase.ExtraItemStep(owner), new TickRuleBase.StaminaSyncStep(owner) })), new TickRuleBase.DirectionStep(owner, ErrorCode.iN) }) }) })))
            {
            }
        }

        protected sealed partial class RangeCheckPolicy : PredicateNode<PolicyContext> {
            /// <summary>
            /// Only IsConfigured is in the code base; the tree fEnergyMul and rate were for is not,
            /// so the policy is a bare check.
            /// </summary>
            public RangeCheckPolicy(CachePolicy owner, float fEnergyMul, double rate) : base(IsConfigured, null) { }
            private static bool IsConfigured(PolicyContext context)
            {
                // Both bounds are inclusive. A kind with Opacity2 900 and Offset 0 passes; Opacity2 899 or any
                // negative Offset fails.
                return ((900f <= context.GetChannelState().GetKind().Opacity2) && (0f <= context.GetChannelState().GetKind().Offset));
            }
        }

        /// <summary>
        /// The whole tree is guarded by ZeroTimeCheck and then split by PositiveTimeCheck on
        /// Describe() &gt; 0. With a positive value, a first selector tries ElapsedCheck and then
        /// ClockAdvancePolicy. A second selector then tries, in order: range passed with HasJo,
        /// which records a refresh and restarts in Primary mode; elapsed, giving direction io;
        /// range passed, giving iO; and finally ip. With no positive value it restarts in Tertiary
        /// mode.
        /// </summary>
        protected sealed class TimedRefreshPolicy : PredicateNode<PolicyContext> {
            // Methods
            public TimedRefreshPolicy(CachePolicy owner, float fEnergyMul) : base(new ZeroTimeCheck(owner, new PositiveTimeCheck(owner, new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { 
                new ElapsedCheck(owner, null), new ClockAdvancePolicy(owner) }), new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new ElapsedRangeCheck(owner, fEnergyMul, null), 
                new TickRuleBase.HasJoCheck(new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new RecordRefreshPolicy(owner), new ModeSelector(owner, ModeUpdater.UpdateMode.Primary) })) }), new ElapsedCheck(owner, new TickRuleBase.DirectionStep(owner, ErrorCode.io)), 
                new ElapsedRangeCheck(owner, fEnergyMul, new TickRuleBase.DirectionStep(owner, ErrorCode.iO)), new TickRuleBase.DirectionStep(owner, ErrorCode.ip) }) }), new ModeSelector(owner, ModeUpdater.UpdateMode.Tertiary))))
            {
            }
        }

        protected sealed class ExtendedTimedRefreshPolicy : PredicateNode<PolicyContext> {
            // Methods
            public ExtendedTimedRefreshPolicy(CachePolicy owner, float fEnergyMul) : base(new ZeroTimeCheck(owner, new PositiveTimeCheck(owner, new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { 
                new ElapsedCheck(owner, null), new ClockAdvancePolicy(owner) }), new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new ElapsedRangeCheck(owner, fEnergyMul, null), 
                new TickRuleBase.HasJoCheck(new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new RecordRefreshPolicy(owner), new TickRuleBase.DirectionStep(owner, ErrorCode.@in), new TickRuleBase.ItemGrantStep(owner) })) }), new ElapsedCheck(owner, 
                new TickRuleBase.DirectionStep(owner, ErrorCode.io)), new ElapsedRangeCheck(owner, fEnergyMul, new TickRuleBase.DirectionStep(owner, ErrorCode.iO)), new TickRuleBase.DirectionStep(owner, ErrorCode.ip) }) }), new ModeSelector(owner, 
                ModeUpdater.UpdateMode.Tertiary))))
            {
            }
        }

        /// <summary>
        /// ModeUpdater is first in the array, so the ErrorCode.ip step follows the timer reset that
        /// the chosen mode performs.
        /// </summary>
        protected sealed class ModeSelector : CompositeSequence<PolicyContext> {
            /// <summary>
            /// The ErrorCode.ip direction is the alternative next to the mode update inside
            /// CompositeSequence.
            /// </summary>
            public ModeSelector(CachePolicy owner, ModeUpdater.UpdateMode increaseTimeType) : base(new RuleNode<PolicyContext>[] { new ModeUpdater(owner, increaseTimeType), new TickRuleBase.DirectionStep(owner, ErrorCode.ip) })
            {
            }
        }

        protected sealed partial class PayloadPresenceCheck : FilterNode<PolicyContext> {
            public PayloadPresenceCheck(RuleNode<PolicyContext> child) : base(HasPage, child) { }
            /// <summary>
            /// Passes only for a non-null PageReference payload, the same payload ModeUpdater takes
            /// its new parent from.
            /// </summary>
            private static bool HasPage(PolicyContext context)
            {
                return context.HasPayloadOf<PageReference>();
            }
        }

        protected sealed partial class ZeroTimeCheck : FilterNode<PolicyContext> {
            public ZeroTimeCheck(CachePolicy owner, RuleNode<PolicyContext> child) : base(IsPhaseZero, child) { }
            /// <summary>
            /// TimedRefreshPolicy and ExtendedTimedRefreshPolicy both put this check at their root.
            /// </summary>
            private static bool IsPhaseZero(PolicyContext context)
            {
                return (0L == context.GetChannelState().GetPhase());
            }
        }

        protected sealed partial class ModeUpdater : ActionRule<PolicyContext> {
            public ModeUpdater(CachePolicy owner, UpdateMode mode) : base(new ModeUpdateStep { Mode = mode }.Apply) { }
            /// <summary>
            /// Holds the chosen mode so the bound Apply method carries it into the ActionRule.
            /// </summary>
            private sealed class ModeUpdateStep {
                public UpdateMode Mode;

                public void Apply(PolicyContext context)
                {
                    PageReference page = context.PayloadAs<PageReference>();
                    // A missing or non-PageReference payload gives a null parent. This must come
                    // before the bonus line, which reads Opacity2 from the parent set here.
                    context.GetChannelState().SetParent(page != null ? page.Page() : null);
                    // UpdateMode.None has no case below, so for it the duration stays at the
                    // current ticks.
                    long ticks = context.GetTicks();
                    switch (this.Mode) {
                        case UpdateMode.Primary:
                            ticks = context.GetChannelState().GetPriority();
                            break;
                        case UpdateMode.Secondary:
                            ticks = context.GetChannelState().GetClipOffset();
                            break;
                        case UpdateMode.Tertiary:
                            // Tertiary casts the channel state to MapItem, so that mode needs a
                            // MapItem channel state.
                            ticks = ((MapItem)context.GetChannelState()).GetHealth();
                            break;
                    }
                    context.GetChannelState().SetDuration(ticks);
                    // The bonus is HasConnection() plus Opacity2 seconds. With Opacity2 30 it lands
                    // 300,000,000 ticks later, since a tick is 100 ns.
                    context.GetChannelState().SetBonus(new DateTime(context.GetChannelState().HasConnection()).AddSeconds(context.GetChannelState().GetParent().Opacity2).Ticks);
                    // Health is zeroed only after the switch, so Tertiary has already copied it
                    // into duration.
                    context.GetChannelState().SetHealth(0L);
                }
            }

            /// <summary>
            /// None keeps duration at the current ticks; Primary, Secondary and Tertiary copy
            /// priority, clip offset and health into it.
            /// </summary>
            public enum UpdateMode {
                None = 0,
                Primary = 1,
                Secondary = 2,
                Tertiary = 3
            }
        }

        protected sealed partial class ResetCounterPolicy : GatedPredicateNode<PolicyContext> {
            public ResetCounterPolicy() : base(HasPendingNode, ApplyPendingNode) { }
            private static bool HasPendingNode(PolicyContext context)
            {
                // Picks one TimedNode from the path nodes through Enumerables.B and D. The gate
                // passes only when that node exists and its Describe() is positive.
                TimedNode node = Enumerables.D<TimedNode>(Enumerables.B<TimedNode>(context.GetChannelState().GetPathNodes()));
                return (((MessageBase)node != null) && (0L < node.Describe()));
            }

            private static void ApplyPendingNode(PolicyContext context)
            {
                // Picks through Enumerables.c, then copies that node's end time, HasConnection(),
                // Describe() and phase into the channel state's parent, duration, bonus and
                // health.
                TimedNode node = Enumerables.c<TimedNode>(Enumerables.B<TimedNode>(context.GetChannelState().GetPathNodes()));
                context.GetChannelState().SetParent(node.GetEndTime());
                context.GetChannelState().SetDuration(node.HasConnection());
                context.GetChannelState().SetBonus(node.Describe());
                context.GetChannelState().SetHealth(node.GetPhase());
            }
        }

        protected sealed partial class PositiveTimeCheck : ConditionalNode<PolicyContext> {
            public PositiveTimeCheck(CachePolicy owner, RuleNode<PolicyContext> whenTrue, RuleNode<PolicyContext> whenFalse) : base(HasDeadline, whenTrue, whenFalse) { }
            private static bool HasDeadline(PolicyContext context)
            {
                // Strict: a Describe() value of 0 or below takes the whenFalse branch.
                return (0L < context.GetChannelState().Describe());
            }
        }

        protected sealed partial class ClockAdvancePolicy : ActionRule<PolicyContext> {
            /// <summary>
            /// Advance is passed together with HasProgressEvent, the check for the ProgressEvent
            /// payload whose as-cast Advance dereferences.
            /// </summary>
            public ClockAdvancePolicy(CachePolicy owner) : base(HasProgressEvent, Advance) { }
            private static bool HasProgressEvent(PolicyContext context)
            {
                return context.HasPayloadOf<ProgressEvent>();
            }

            private static void Advance(PolicyContext context)
            {
                // The seconds to pull the deadline in are the parent's Opacity2 times the event's
                // Multiplier. A Multiplier of 0 leaves the deadline in place, apart from the clamp
                // to now.
                float seconds = context.GetChannelState().GetParent().Opacity2 * (context.GetPayload() as ProgressEvent).Multiplier;
                long ticks = new DateTime(context.GetChannelState().Describe()).AddSeconds(seconds * -1f).Ticks;
                // The deadline moves earlier but never before now. With Opacity2 60 and Multiplier 0.5
                // it moves 30 s earlier; if that falls in the past, now is used.
                context.GetChannelState().SetBonus(Math.Max(ticks, context.GetTicks()));
                TimedNode node = context.GetChannelState();
                // Slot is written as GetOrder() + 1 in unsigned arithmetic, so an order of 4 gives
                // slot 5.
                node.SetSlot(node.GetOrder() + 1u);
                // Cost records the tick of this advance.
                context.GetChannelState().SetCost(context.GetTicks());
            }
        }

        protected sealed partial class ElapsedCheck : FilterNode<PolicyContext> {
            public ElapsedCheck(CachePolicy owner, RuleNode<PolicyContext> child) : base(IsElapsed, child) { }
            private static bool IsElapsed(PolicyContext context)
            {
                // Inclusive: the check passes at exactly the Describe() tick.
                return (context.GetTicks() >= context.GetChannelState().Describe());
            }
        }

        protected sealed partial class ElapsedRangeCheck : FilterNode<PolicyContext> {
            public ElapsedRangeCheck(CachePolicy owner, float factor, RuleNode<PolicyContext> child) : base(new ElapsedRangeStep { Factor = factor }.IsWithinRange, child) { }
            private sealed class ElapsedRangeStep {
                public float Factor;

                /// <summary>
                /// The window starts Opacity2 seconds before the Describe() instant, and the
                /// threshold lies Factor of the way through it. With Opacity2 60 and Factor 0.7,
                /// start is end minus 60 s and the threshold is end minus 18 s, so the check passes
                /// from 70% of the interval on. With Factor 1 the threshold equals the end,
                /// matching ElapsedCheck.
                /// </summary>
                public bool IsWithinRange(PolicyContext context)
                {
                    float interval = context.GetChannelState().GetParent().Opacity2;
                    DateTime end = new DateTime(context.GetChannelState().Describe());
                    DateTime start = end.AddSeconds(interval * -1f);
                    long threshold = start.AddSeconds(interval * this.Factor).Ticks;
                    return (context.GetTicks() >= threshold);
                }
            }
        }

        protected sealed partial class ClockResetPolicy : ActionRule<PolicyContext> {
            public ClockResetPolicy() : base(ResetClock) { }
            private static void ResetClock(PolicyContext context)
            {
                // Health takes the Describe() value, read before bonus is set to 0.
                context.GetChannelState().SetHealth(context.GetChannelState().Describe());
                context.GetChannelState().SetBonus(0L);
            }
        }

        protected sealed partial class RecordRefreshPolicy : ActionRule<PolicyContext> {
            public RecordRefreshPolicy(CachePolicy owner) : base(new RecordRefreshStep { Owner = owner }.RecordRefresh) { }
            private sealed class RecordRefreshStep {
                public CachePolicy Owner;

                public void RecordRefresh(PolicyContext context)
                {
                    // Items are sent only when the parent's owner list is non-empty; the end time
                    // and group updates below run either way.
                    if (0 < context.GetChannelState().GetParent().GetOwner().Count) {
                        // FractionAt is evaluated at now. A fraction below 1 raises the tier
                        // (written as GetLayer() + 1), a fraction of 1 or more raises rotation
                        // (written as GetFlags() + 1), and the same fraction goes out as the
                        // command's Ratio.
                        float fraction = context.GetChannelState().FractionAt(context.GetTicks());
                        if (fraction < 1f) {
                            TimedNode partial = context.GetChannelState();
                            partial.SetTier(partial.GetLayer() + 1u);
                        }
                        else {
                            TimedNode full = context.GetChannelState();
                            full.SetRotation(full.GetFlags() + 1u);
                        }
                        this.Owner.GetContext().A(new AddItemsCommand { Entries = context.GetChannelState().GetParent().GetOwner(), Ratio = fraction, Item = context.GetChannelState() });
                    }
                    context.GetChannelState().SetEndTime(context.GetTicks());
                    TimedNode current = context.GetChannelState();
                    // Group rises by one per refresh; ProbabilisticCheck compares this count with
                    // its bounds and ClearTimersPolicy resets it.
                    current.SetGroup(current.GetGroup() + 1u);
                }
            }
        }

        protected sealed partial class ProbabilisticCheck : ConditionalNode<PolicyContext> {
            public ProbabilisticCheck(double rate, int floor, int ceiling, RuleNode<PolicyContext> whenTrue, RuleNode<PolicyContext> whenFalse) : base(new ProbabilisticStep { Rate = rate, Floor = floor, Ceiling = ceiling }.RollProbability, whenTrue, whenFalse) { }
            private sealed class ProbabilisticStep {
                public double Rate;
                public int Floor;
                public int Ceiling;

                /// <summary>
                /// The threshold comes from two draws: lower between Floor and Floor plus Rate of
                /// the span, then the threshold between lower and Ceiling. With Floor 2, Ceiling 10
                /// and Rate 0.5, span is 4 and lower lies between 2 and 6. A group of 8 then passes
                /// only when the threshold drawn is below 8.
                /// </summary>
                public bool RollProbability(PolicyContext context)
                {
                    // A group at or below Floor fails without any random draw.
                    if (context.GetChannelState().GetGroup() <= this.Floor) {
                        return false;
                    }
                    double span = (this.Ceiling - this.Floor) * this.Rate;
                    double lower = MathUtil.Random((double)this.Floor, this.Floor + span);
                    double threshold = MathUtil.Random(lower, (double)this.Ceiling);
                    return (context.GetChannelState().GetGroup() > threshold);
                }
            }
        }

        protected sealed partial class ZeroHCheck : FilterNode<PolicyContext> {
            public ZeroHCheck(RuleNode<PolicyContext> child) : base(IsClipOffsetZero, child) { }
            private static bool IsClipOffsetZero(PolicyContext context)
            {
                return (0L == context.GetChannelState().GetClipOffset());
            }
        }

        protected sealed partial class ElapsedGCheck : FilterNode<PolicyContext> {
            public ElapsedGCheck(RuleNode<PolicyContext> child) : base(IsParentEnded, child) { }
            private static bool IsParentEnded(PolicyContext context)
            {
                // Inclusive: passes once now reaches the parent end time.
                return (context.GetTicks() >= context.GetChannelState().GetParentEndTime());
            }
        }

        protected sealed partial class PositiveGCheck : ConditionalNode<PolicyContext> {
            public PositiveGCheck(RuleNode<PolicyContext> whenTrue, RuleNode<PolicyContext> whenFalse) : base(HasParentEndTime, whenTrue, whenFalse) { }
            private static bool HasParentEndTime(PolicyContext context)
            {
                // Strict: a parent end time of 0 takes the whenFalse branch.
                return (0L < context.GetChannelState().GetParentEndTime());
            }
        }

        protected sealed partial class ClockStampPolicy : ActionRule<PolicyContext> {
            public ClockStampPolicy() : base(StampClock) { }
            private static void StampClock(PolicyContext context)
            {
                // The cooldown ends Offset seconds after now; with Offset 45 that is 45 s from now.
                DateTime stamp = new DateTime(context.GetTicks()).AddSeconds(context.GetChannelState().GetKind().Offset);
                context.GetChannelState().SetCooldown(stamp.Ticks);
                // Stamping a new cooldown also clears progress.
                context.GetChannelState().SetProgress(0L);
            }
        }

        protected sealed partial class CounterAdvancePolicy : GatedPredicateNode<PolicyContext> {
            public CounterAdvancePolicy() : base(HasProgressEvent, AdvanceCounter) { }
            private static bool HasProgressEvent(PolicyContext context)
            {
                return context.HasPayloadOf<ProgressEvent>();
            }

            private static void AdvanceCounter(PolicyContext context)
            {
                // This mirrors ClockAdvancePolicy but uses Offset and the parent end time. It needs a
                // ProgressEvent payload, since the as-cast gives null otherwise.
                float seconds = context.GetChannelState().GetKind().Offset * (context.GetPayload() as ProgressEvent).Multiplier;
                long ticks = new DateTime(context.GetChannelState().GetParentEndTime()).AddSeconds(seconds * -1f).Ticks;
                // Cooldown is the parent end time pulled in, clamped to now. With Offset 40 and
                // Multiplier 0.25 it moves 10 s earlier.
                context.GetChannelState().SetCooldown(Math.Max(ticks, context.GetTicks()));
                TimedNode node = context.GetChannelState();
                // Stage is written as GetIndex() + 1.
                node.SetStage(node.GetIndex() + 1u);
            }
        }

        protected sealed partial class ResetFPolicy : ActionRule<PolicyContext> {
            public ResetFPolicy(CachePolicy owner) : base(ResetProgress) { }
            private static void ResetProgress(PolicyContext context)
            {
                // Progress copies the parent end time even when it is 0. Rotation is raised only
                // for a positive end time, and that step casts the channel state to MapItem.
                context.GetChannelState().SetProgress(context.GetChannelState().GetParentEndTime());
                if (0L < context.GetChannelState().GetParentEndTime())
                {
                    MapItem item = (MapItem)context.GetChannelState();
                    item.SetRotation(item.GetRotation() + 1u);
                }
            }
        }

        protected sealed partial class ClearTimersPolicy : ActionRule<PolicyContext> {
            public ClearTimersPolicy() : base(ClearTimers) { }
            private static void ClearTimers(PolicyContext context)
            {
                // Clearing group also restarts the refresh count that RecordRefreshPolicy raises
                // and ProbabilisticCheck reads.
                context.GetChannelState().SetDelay(0L);
                context.GetChannelState().SetCooldown(0L);
                context.GetChannelState().SetProgress(0L);
                context.GetChannelState().SetGroup(0u);
            }
        }

        protected sealed partial class ReportingPolicy : GatedPredicateNode<PolicyContext> {
            public ReportingPolicy(CachePolicy owner) : base(IsFootprintZero, new ReportingStep { Owner = owner }.Report) { }
            private static bool IsFootprintZero(PolicyContext context)
            {
                // The gate passes only while footprint is exactly 0.
                return (0L == context.GetChannelState().GetFootprint());
            }

            private sealed class ReportingStep {
                public CachePolicy Owner;

                public void Report(PolicyContext context)
                {
                    // A command goes out only when the kind has at least one target, and its Ratio
                    // is fixed at 1 rather than a computed fraction.
                    if (0 < context.GetChannelState().GetKind().Targets().Count)
                    {
                        this.Owner.GetContext().A(new AddItemsCommand { Entries = context.GetChannelState().GetKind().Targets(), Ratio = 1f, Item = context.GetChannelState() });
                    }
                    // Delay is stamped with now whether or not a command was sent.
                    context.GetChannelState().SetDelay(context.GetTicks());
                }
            }
        }
    }
}
