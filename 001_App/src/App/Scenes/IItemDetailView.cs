namespace App.Scenes
{
    public interface IItemDetailView
    {
    }
}
