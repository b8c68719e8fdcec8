namespace Behaviors
{
    /// <summary>
    /// Base of every rule node (App.Threading.RuleNode&lt;T&gt;). Owners compare a cached tree
    /// through it by reference.
    /// </summary>
    public abstract class UniqueIdentity
    {
    }
}
