/*
 * Data model pairing a map item with a RuleNode<object> queue.
 */
namespace App.Views
{
    public sealed class UnitQueueHolder : App.Actions.DataModel<UnitQueueHolder>
    {
        public Nodes.MapItem unit;
        public App.Threading.RuleNode<object> queue;
    }
}
