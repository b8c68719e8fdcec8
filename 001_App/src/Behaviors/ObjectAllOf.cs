namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// CompositeAll over plain message objects: the first child that succeeds handles the message.
    /// </summary>
    public class ObjectAllOf : CompositeAll<object>
    {
        public ObjectAllOf(params RuleNode<object>[] children) : base(children)
        {
        }
    }
}
