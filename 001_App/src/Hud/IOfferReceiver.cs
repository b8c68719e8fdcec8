namespace Hud
{
    public interface IOfferReceiver
    {
    }
}
