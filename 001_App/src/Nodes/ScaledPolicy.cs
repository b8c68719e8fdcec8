/*
 * Builds a selector that starts with a bhj iP node and StaleCheckPolicy, then the short, complex
 * and simple pipelines, a j node, and RangeCheckPolicy with 1 and 0.0769.
 */
namespace Nodes {
    using App.Threading;
    using Behaviors;
    using Collections;
    using Core;
    using Sessions;

    internal sealed class ScaledPolicy : CachePolicy {
        // Methods
        public override RuleNode<PolicyContext> BuildPipeline() {
            return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] { new bhj(this, ErrorCode.iP), new StaleCheckPolicy(this), new TickRuleBase.ShortPipeline(this), new TickRuleBase.ComplexPipeline(this), new TickRuleBase.SimplePipeline(this), new j(this), new RangeCheckPolicy(this, 1f, 0.0769) });
        }
    }
}
