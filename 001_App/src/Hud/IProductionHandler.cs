namespace Hud
{
    public interface IProductionHandler
    {
    }
}
