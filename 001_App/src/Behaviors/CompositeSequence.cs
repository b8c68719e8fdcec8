namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// Runs the children in order and stops at the first one that fails, so a list of actions runs
    /// in full and a leading guard keeps the rest from running. Succeeds when no child fails.
    /// </summary>
    public class CompositeSequence<T> : RuleNode<T>
    {
        private readonly RuleNode<T>[] children;

        public CompositeSequence(params RuleNode<T>[] children)
        {
            this.children = children;
        }

        public override bool Execute(T context)
        {
            foreach (RuleNode<T> child in this.children)
            {
                if (!child.Execute(context))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
