namespace App.Scenes
{
    public interface ICategorizedView
    {
    }
}
