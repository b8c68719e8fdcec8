namespace App.Scenes
{
    public interface IDataView
    {
    }
}
