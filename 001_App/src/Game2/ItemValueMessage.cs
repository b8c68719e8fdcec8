namespace Game2
{
    /// <summary>
    /// Sets a value on the item of a producer node.
    /// </summary>
    public sealed class ItemValueMessage : App.Actions.DataModel<ItemValueMessage>
    {
        public Nodes.ProducerEffect Node;
        public string Value;
    }
}
