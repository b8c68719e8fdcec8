namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// Runs the child once per element of the context's collection, each time on the context that
    /// bind returns for that element, and stops at the first success. Fails for an empty
    /// collection.
    /// </summary>
    public class AnyNode<T, E> : RuleNode<T>
    {
        private readonly RuleNode<T> child;
        private readonly Func<E, T, T> bind;
        private readonly Func<T, E[]> elements;

        public AnyNode(RuleNode<T> child, Func<E, T, T> bind, Func<T, E[]> elements)
        {
            this.child = child;
            this.bind = bind;
            this.elements = elements;
        }

        public override bool Execute(T context)
        {
            foreach (E element in this.elements(context))
            {
                if (this.child.Execute(this.bind(element, context)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
