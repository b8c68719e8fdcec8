namespace Collections {
    using App.Threading;
    using Behaviors;
    using Core;
    using Sessions;

    internal abstract partial class CachePolicy {
        /// <summary>
        /// Opening node of the crop, tree, animal, flower and bush policies: bgw's gate around
        /// DefaultStalePolicy. Until the statuses are released it starts or brings forward the
        /// begin time and runs the stale policy, answering true; afterwards it fails, so the
        /// growth pipelines after it run.
        /// </summary>
        protected sealed class bhj : PredicateNode<PolicyContext> {
            public bhj(CachePolicy owner, ErrorCode action) : base(new TickRuleBase.NoPendingCheck(new CompositeSequence<PolicyContext>(new RuleNode<PolicyContext>[] {
                new TickRuleBase.PositiveJCheck(new TickRuleBase.ReduceExpiryStep(), new TickRuleBase.RecalculateExpiryStep()),
                new DefaultStalePolicy(owner, action)
            }))) {
            }
        }
    }
}
