namespace Hud
{
    public interface IProduceOffers
    {
    }
}
