namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// CompositeAny over plain message objects: runs the children in order until one fails.
    /// </summary>
    public class ObjectAnyOf : CompositeAny<object>
    {
        public ObjectAnyOf(params RuleNode<object>[] children) : base(children)
        {
        }
    }
}
