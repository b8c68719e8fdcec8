namespace App.Actions
{
    /// <summary>
    /// Base of the navigation grids (GridPartition), whose cells are aJ nodes.
    /// </summary>
    public abstract class Gw
    {
    }
}
