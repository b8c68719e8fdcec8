/*
 * Builds a selector of a bhj node, StaleCheckPolicy and three shared pipelines, ending with
 * ExtendedTimedRefreshPolicy at 0.7, whose range check passes from 70% of the interval.
 */
namespace Nodes {
    using App.Threading;
    using Behaviors;
    using Collections;
    using Core;
    using Sessions;

    internal sealed class ShortPolicy : CachePolicy {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new bhj(this, ErrorCode.iP), new StaleCheckPolicy(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new ExtendedTimedRefreshPolicy(this, 0.7f) });
        }
    }
}
