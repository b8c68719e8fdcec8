namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// Tries the children in order and stops at the first one that succeeds, so listed guards act
    /// as alternatives and a last unguarded child as the fallback. Fails when no child succeeds,
    /// which is always the case without children.
    /// </summary>
    public class CompositeSelector<T> : RuleNode<T>
    {
        private readonly RuleNode<T>[] children;

        public CompositeSelector(params RuleNode<T>[] children)
        {
            this.children = children;
        }

        public override bool Execute(T context)
        {
            foreach (RuleNode<T> child in this.children)
            {
                if (child.Execute(context))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
