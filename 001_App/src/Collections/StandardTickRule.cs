/*
 * Two rule variants supply the tree that TickRuleBase.Handle builds on its first call and caches.
 * StandardTickRule lists the default threshold branch, the full, short, complex and simple
 * pipelines, and a final direction step, while BasicTickRule keeps only the first and last of
 * these.
 */
using App.Threading;
using Behaviors;
using Core;
using Sessions;

namespace Collections {
  internal sealed class StandardTickRule : TickRuleBase {
    public override RuleNode<PolicyContext> BuildPipeline() {
      return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] {
        new TickRuleBase.DefaultPipelineFactory(this, ErrorCode.iP, true),
        new TickRuleBase.FullPipeline(this),
        new TickRuleBase.ShortPipeline(this),
        new TickRuleBase.ComplexPipeline(this),
        new TickRuleBase.SimplePipeline(this),
        new TickRuleBase.DirectionStep(this, ErrorCode.iP)
      });
    }
  }

  internal sealed class BasicTickRule : TickRuleBase {
    public override RuleNode<PolicyContext> BuildPipeline() {
      return new CompositeSelector<PolicyContext>(new RuleNode<PolicyContext>[] {
        new TickRuleBase.DefaultPipelineFactory(this, ErrorCode.iP, true),
        new TickRuleBase.DirectionStep(this, ErrorCode.iP)
      });
    }
  }
}
