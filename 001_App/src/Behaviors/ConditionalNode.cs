namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// If/else: runs whenTrue when the predicate holds and whenFalse otherwise, and returns the
    /// result of the branch it ran. A null branch counts as success.
    /// </summary>
    public class ConditionalNode<T> : RuleNode<T>
    {
        private readonly Func<T, bool> predicate;
        private readonly RuleNode<T> whenTrue;
        private readonly RuleNode<T> whenFalse;

        public ConditionalNode(Func<T, bool> predicate, RuleNode<T> whenTrue, RuleNode<T> whenFalse)
        {
            this.predicate = predicate;
            this.whenTrue = whenTrue;
            this.whenFalse = whenFalse;
        }

        public override bool Execute(T context)
        {
            RuleNode<T> branch = this.predicate(context) ? this.whenTrue : this.whenFalse;
            return null == branch || branch.Execute(context);
        }
    }
}
