/*
 * Builds a two-child selector: a bgw node with ErrorCode.iP and true, then an ErrorCode.iP
 * direction step.
 */
namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal sealed class ReleaseOnlyPolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.bgw(this, ErrorCode.iP, true), new TickRuleBase.DirectionStep(this, ErrorCode.iP) });
        }
    }
}
