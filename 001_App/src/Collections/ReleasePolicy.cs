/*
 * Builds a two-child selector: a bgw node with ErrorCode.iP and false, followed by an ErrorCode.iP
 * direction step.
 */
namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal sealed class ReleasePolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.bgw(this, ErrorCode.iP, false), new TickRuleBase.DirectionStep(this, ErrorCode.iP) });
        }
    }
}
