namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// GatedPredicateNode over plain message objects: runs the child (when the predicate holds)
    /// and always succeeds, so a sequence goes on past it.
    /// </summary>
    public class ObjectFilter : GatedPredicateNode<object>
    {
        public ObjectFilter(RuleNode<object> child) : base(child)
        {
        }

        public ObjectFilter(Func<object, bool> predicate, RuleNode<object> child) : base(predicate, child)
        {
        }
    }
}
