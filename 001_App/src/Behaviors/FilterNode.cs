namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// Runs its child only when the predicate holds and answers with the predicate alone; the
    /// child's own result is not passed on. A null child makes it a plain condition.
    /// </summary>
    public class FilterNode<T> : RuleNode<T>
    {
        private readonly Func<T, bool> predicate;
        private readonly RuleNode<T> child;

        public FilterNode(Func<T, bool> predicate, RuleNode<T> child)
        {
            this.predicate = predicate;
            this.child = child;
        }

        public override bool Execute(T context)
        {
            if (!this.predicate(context))
            {
                return false;
            }
            if (null != this.child)
            {
                this.child.Execute(context);
            }
            return true;
        }
    }
}
