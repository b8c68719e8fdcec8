/*
 * Builds the ScaledPolicy selector (a bhj node, StaleCheckPolicy, three shared pipelines and a j
 * node), except that RangeCheckPolicy receives 0.7 instead of 1.
 */
namespace Nodes {
    using App.Threading;
    using Behaviors;
    using Collections;
    using Core;
    using Sessions;

    internal sealed class StandardPolicy : CachePolicy {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new bhj(this, ErrorCode.iP), new StaleCheckPolicy(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new j(this), new RangeCheckPolicy(this, 0.7f, 0.0769) });
        }
    }
}
