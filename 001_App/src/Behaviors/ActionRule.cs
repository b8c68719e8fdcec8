namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// A leaf that runs an action and succeeds. With a predicate the action runs only when the
    /// predicate holds, and the node fails when it does not.
    /// </summary>
    public class ActionRule<T> : RuleNode<T>
    {
        private readonly Func<T, bool> predicate;
        private readonly Action<T> action;

        public ActionRule(Action<T> action) : this(null, action)
        {
        }

        public ActionRule(Func<T, bool> predicate, Action<T> action)
        {
            this.predicate = predicate;
            this.action = action;
        }

        public override bool Execute(T context)
        {
            if (null != this.predicate && !this.predicate(context))
            {
                return false;
            }
            this.action(context);
            return true;
        }
    }
}
