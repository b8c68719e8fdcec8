namespace Behaviors
{
    using System;
    using App.Threading;

    /// <summary>
    /// Runs the child once for every element of the context's collection, each time on the context
    /// that bind returns for that element. Succeeds when the child succeeded for every element
    /// (an empty collection included); a failure does not stop the remaining elements.
    /// </summary>
    public class ForAllNode<T, E> : RuleNode<T>
    {
        private readonly RuleNode<T> child;
        private readonly Func<E, T, T> bind;
        private readonly Func<T, E[]> elements;

        public ForAllNode(RuleNode<T> child, Func<E, T, T> bind, Func<T, E[]> elements)
        {
            this.child = child;
            this.bind = bind;
            this.elements = elements;
        }

        public override bool Execute(T context)
        {
            bool result = true;
            foreach (E element in this.elements(context))
            {
                result &= this.child.Execute(this.bind(element, context));
            }
            return result;
        }
    }
}
