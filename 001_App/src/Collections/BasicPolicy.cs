/*
 * Builds the tick-rule tree as one selector over six children: a bgw node with ErrorCode.iP and
 * true, the four shared pipelines, then an iP direction step.
 */
namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal sealed class BasicPolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.bgw(this, ErrorCode.iP, true), new TickRuleBase.FullPipeline(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new TickRuleBase.DirectionStep(this, ErrorCode.iP) });
        }
    }
}
