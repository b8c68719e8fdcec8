namespace Hud
{
    public interface IOfferUpdateSource
    {
    }
}
