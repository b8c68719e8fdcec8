namespace App.Scenes
{
    /// <summary>
    /// A panel that ViewNavigator keeps on the panel stack of a production slot.
    /// </summary>
    public interface IStackableView
    {
    }
}
