namespace Collections {
    using App.Threading;
    using Behaviors;
    using Sessions;

    internal abstract partial class CachePolicy {
        /// <summary>
        /// Last node of the hive policy (DefaultNodePolicy). Its tree is not in the code base, so
        /// it has no children: it changes nothing and fails.
        /// </summary>
        protected sealed class b : CompositeSelector<PolicyContext> {
            public b(CachePolicy owner) : base() {
            }
        }
    }
}
