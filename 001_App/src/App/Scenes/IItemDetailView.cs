using Nodes;

namespace App.Scenes
{
    /// <summary>
    /// A panel that shows one offer.
    /// </summary>
    public interface IItemDetailView
    {
        void SetItem(Unit o);
    }
}
