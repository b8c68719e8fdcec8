namespace App.Actions
{
    /// <summary>
    /// A navigation grid node as the walkers read it: its own index and the indexes of the nodes
    /// it links to.
    /// </summary>
    public interface IGridNode
    {
        int Index();
        int[] Neighbors();
    }
}
