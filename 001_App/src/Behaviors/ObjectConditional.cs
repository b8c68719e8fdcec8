namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// ConditionalNode over plain message objects.
    /// </summary>
    public class ObjectConditional : ConditionalNode<object>
    {
        public ObjectConditional(Func<object, bool> predicate, RuleNode<object> whenTrue, RuleNode<object> whenFalse) : base(predicate, whenTrue, whenFalse)
        {
        }
    }
}
