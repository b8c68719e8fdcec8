namespace Behaviors
{
    using System;
    using System.Collections.Generic;
    using App.Threading;

    /// <summary>
    /// Computes a key from the context and runs the first case with an equal key (null keys
    /// match null), returning that case's result. With no matching case it runs the fallback
    /// node when one is given, and fails otherwise.
    /// </summary>
    public class KeyedSwitch<T, K> : RuleNode<T>
    {
        private readonly Func<T, K> selector;
        private readonly KeyedCase<T, K>[] cases;
        private readonly RuleNode<T> fallback;

        public KeyedSwitch(Func<T, K> selector, params KeyedCase<T, K>[] cases) : this(selector, null, cases)
        {
        }

        public KeyedSwitch(Func<T, K> selector, RuleNode<T> fallback, params KeyedCase<T, K>[] cases)
        {
            this.selector = selector;
            this.fallback = fallback;
            this.cases = cases;
        }

        public override bool Execute(T context)
        {
            K key = this.selector(context);
            foreach (KeyedCase<T, K> entry in this.cases)
            {
                if (EqualityComparer<K>.Default.Equals(entry.Key, key))
                {
                    return entry.Node.Execute(context);
                }
            }
            return null != this.fallback && this.fallback.Execute(context);
        }
    }
}
