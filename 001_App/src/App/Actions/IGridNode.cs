namespace App.Actions
{
    /// <summary>
    /// A cell of a walk grid: its own index and the indices of the cells it connects to.
    /// </summary>
    public interface IGridNode
    {
        int Index();
        int[] Neighbors();
    }
}
