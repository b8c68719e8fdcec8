/*
 * Builds the BasicPolicy selector for a CachePolicy subclass: a bgw node, then the four shared
 * pipelines, but with a CachePolicy.b node last instead of a direction step.
 */
namespace Nodes {
    using App.Threading;
    using Behaviors;
    using Collections;
    using Core;
    using Sessions;

    internal sealed class DefaultNodePolicy : CachePolicy {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new TickRuleBase.bgw(this, ErrorCode.iP, true), new TickRuleBase.FullPipeline(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new CachePolicy.b(this) });
        }
    }
}
