namespace App.Scenes
{
    public interface IStackableView
    {
    }
}
