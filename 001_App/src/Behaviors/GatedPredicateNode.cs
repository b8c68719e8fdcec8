namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// Runs its child or action when the predicate holds (always, without a predicate) and succeeds
    /// either way, so it never stops the composite it sits in.
    /// </summary>
    public class GatedPredicateNode<T> : RuleNode<T>
    {
        private readonly Func<T, bool> predicate;
        private readonly RuleNode<T> child;

        public GatedPredicateNode(RuleNode<T> child) : this(null, child)
        {
        }

        public GatedPredicateNode(Action<T> action) : this(null, new ActionRule<T>(action))
        {
        }

        public GatedPredicateNode(Func<T, bool> predicate, Action<T> action) : this(predicate, new ActionRule<T>(action))
        {
        }

        public GatedPredicateNode(Func<T, bool> predicate, RuleNode<T> child)
        {
            this.predicate = predicate;
            this.child = child;
        }

        public override bool Execute(T context)
        {
            if ((null == this.predicate || this.predicate(context)) && null != this.child)
            {
                this.child.Execute(context);
            }
            return true;
        }
    }
}
