namespace App.Threading
{
    /// <summary>
    /// Base of the entity views (IEntityView). Nothing is called through it.
    /// </summary>
    public interface IViewBase
    {
    }
}
