namespace App.Threading
{
    public interface IViewBase
    {
    }
}
