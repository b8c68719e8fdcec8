namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// FilterNode over plain message objects: runs the child when the predicate holds and
    /// answers with the predicate.
    /// </summary>
    public class ObjectPredicateRule : FilterNode<object>
    {
        public ObjectPredicateRule(Func<object, bool> predicate, RuleNode<object> child) : base(predicate, child)
        {
        }
    }
}
