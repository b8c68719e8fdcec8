namespace Game2
{
    /// <summary>
    /// Sets a value on a producer node.
    /// </summary>
    public sealed class NodeValueMessage : App.Actions.DataModel<NodeValueMessage>
    {
        public Nodes.ProducerEffect Node;
        public string Value;
    }
}
