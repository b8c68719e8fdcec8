namespace App.Threading
{
    /// <summary>
    /// A node of a rule tree over a context of type T. Owners build the tree once and run it with
    /// Execute for every message or tick.
    /// </summary>
    public abstract class RuleNode<T> : Behaviors.UniqueIdentity
    {
        /// <summary>
        /// Runs the node on the context and returns true when it succeeded. Composites read the
        /// result to decide whether to go on with the next child.
        /// </summary>
        public abstract bool Execute(T context);
    }
}
