/*
 * Builds a selector of a bhj node, StaleCheckPolicy and three shared pipelines, ending with
 * TimedRefreshPolicy at factor 1, whose range threshold equals the deadline itself.
 */
namespace Nodes {
    using App.Threading;
    using Behaviors;
    using Collections;
    using Core;
    using Sessions;

    internal sealed class SimplePolicy : CachePolicy {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new bhj(this, ErrorCode.iP), new StaleCheckPolicy(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new TimedRefreshPolicy(this, 1f) });
        }
    }
}
