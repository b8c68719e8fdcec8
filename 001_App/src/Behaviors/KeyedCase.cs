namespace Behaviors
{
    using App.Threading;

    /// <summary>
    /// One case of a KeyedSwitch: the node to run when the switch's key equals Key.
    /// </summary>
    public class KeyedCase<T, K>
    {
        public readonly K Key;
        public readonly RuleNode<T> Node;

        public KeyedCase(K key, RuleNode<T> node)
        {
            this.Key = key;
            this.Node = node;
        }
    }
}
