/*
 * Context object that wraps one required, non-null page node so a BasicRequest can carry it; the
 * page is fixed at construction.
 */
namespace Sessions
{
    public sealed class PageReference : Core.Context
    {
        private AnimationData.TimedNode page;

        internal PageReference(AnimationData.TimedNode node)
        {
            Algorithms.Guard.NotNull(node, Text2.Messages2.PageRequired());
            page = node;
        }

        public AnimationData.TimedNode Page()
        {
            return page;
        }
    }
}
