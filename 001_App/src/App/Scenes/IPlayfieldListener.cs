namespace App.Scenes
{
    public interface IPlayfieldListener
    {
    }
}
