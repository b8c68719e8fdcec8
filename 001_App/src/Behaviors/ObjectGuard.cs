namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// PredicateNode over plain message objects: fails when the predicate fails, otherwise runs
    /// the child and returns its result.
    /// </summary>
    public class ObjectGuard : PredicateNode<object>
    {
        public ObjectGuard(RuleNode<object> child) : base(child)
        {
        }

        public ObjectGuard(Func<object, bool> predicate, RuleNode<object> child) : base(predicate, child)
        {
        }
    }
}
