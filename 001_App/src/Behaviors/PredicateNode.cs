namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// Guards one child: fails when the predicate fails, otherwise runs the child and returns its
    /// result. Without a predicate it only passes the child's result on, and without a child a
    /// passing predicate succeeds.
    /// </summary>
    public class PredicateNode<T> : RuleNode<T>
    {
        private readonly Func<T, bool> predicate;
        private readonly RuleNode<T> child;

        public PredicateNode(RuleNode<T> child) : this(null, child)
        {
        }

        public PredicateNode(Func<T, bool> predicate, RuleNode<T> child)
        {
            this.predicate = predicate;
            this.child = child;
        }

        public override bool Execute(T context)
        {
            if (null != this.predicate && !this.predicate(context))
            {
                return false;
            }
            return null == this.child || this.child.Execute(context);
        }
    }
}
