namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// CompositeSelector over plain message objects: the first child that succeeds handles the
    /// message.
    /// </summary>
    public class ObjectSelector : CompositeSelector<object>
    {
        public ObjectSelector(params RuleNode<object>[] children) : base(children)
        {
        }
    }
}
