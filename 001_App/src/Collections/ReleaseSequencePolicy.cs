/*
 * Builds the same selector as ReleaseAfterCheckPolicy (complex and simple pipelines, a bgw node,
 * an iP direction step), except that bgw receives true.
 */
namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal sealed class ReleaseSequencePolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new TickRuleBase.bgw(this, ErrorCode.iP, true), new TickRuleBase.DirectionStep(this, ErrorCode.iP) });
        }
    }
}
