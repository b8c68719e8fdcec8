/*
 * Builds a pipeline that is a single ErrorCode.iP direction step, with no checks or branches.
 */
namespace Collections {
    using App.Threading;
    using Core;
    using Sessions;

    internal sealed class OnlyClockPolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new TickRuleBase.DirectionStep(this, ErrorCode.iP);
        }
    }
}
