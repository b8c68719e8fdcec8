/*
 * Builds a selector that puts the complex and simple pipelines first, then a bgw node with iP and
 * false, then an iP direction step.
 */
namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal sealed class ReleaseAfterCheckPolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new TickRuleBase.bgw(this, ErrorCode.iP, false), new TickRuleBase.DirectionStep(this, ErrorCode.iP) });
        }
    }
}
