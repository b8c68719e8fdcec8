namespace Nodes
{
    using App.Threading;
    using Behaviors;
    using Collections;
    using Sessions;

    /// <summary>
    /// Pipeline step of the crop, tree and animal policies between the shared pipelines and
    /// RangeCheckPolicy. Its tree is not in the code base, so it has no children: it changes
    /// nothing and fails, leaving the tick to the following node.
    /// </summary>
    internal sealed class j : CompositeSelector<PolicyContext>
    {
        public j(CachePolicy owner) : base()
        {
        }
    }
}
