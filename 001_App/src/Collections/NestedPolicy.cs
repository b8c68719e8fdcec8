/*
 * Builds a selector of two children. The first is an EnabledCheck guarding an inner selector of
 * the four shared pipelines plus an iP direction step. The second is a sequence that sets
 * direction iP and then runs NotifyStep.
 */
namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal sealed class NestedPolicy : TickRuleBase {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.EnabledCheck(this, new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.FullPipeline(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), 
                new TickRuleBase.DirectionStep(this, ErrorCode.iP) })), new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.DirectionStep(this, ErrorCode.iP), new TickRuleBase.NotifyStep(this) }) });
        }
    }
}
