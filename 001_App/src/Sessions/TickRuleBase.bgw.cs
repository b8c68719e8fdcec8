namespace Sessions {
  using App.Threading;
  using Behaviors;
  using Core;

  internal abstract partial class TickRuleBase {
    /// <summary>
    /// Opening node of the tick policies: runs the default pipeline only until the item's
    /// statuses are released (Health still zero). It first starts the begin time (now plus
    /// Opacity seconds) or, once set, brings it forward on a ProgressEvent. While it waits it
    /// answers true, so the pipelines after it wait too; afterwards it fails and they run.
    /// </summary>
    protected sealed class bgw : PredicateNode<PolicyContext> {
      public bgw(TickRuleBase owner, ErrorCode direction, bool validate = true) : base(new NoPendingCheck(new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] {
        new PositiveJCheck(new ReduceExpiryStep(), new RecalculateExpiryStep()),
        new DefaultPipelineFactory(owner, direction, validate)
      }))) { }
    }
  }
}
