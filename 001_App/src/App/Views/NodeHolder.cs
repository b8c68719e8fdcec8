/*
 * Data model that carries one Nodes.Unit in its node field.
 */
namespace App.Views
{
    public sealed class NodeHolder : App.Actions.DataModel<NodeHolder>
    {
        public Nodes.Unit node;
    }
}
