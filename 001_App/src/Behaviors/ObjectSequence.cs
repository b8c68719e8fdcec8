namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// CompositeSequence over plain message objects: runs the children in order until one fails.
    /// </summary>
    public class ObjectSequence : CompositeSequence<object>
    {
        public ObjectSequence(params RuleNode<object>[] children) : base(children)
        {
        }
    }
}
