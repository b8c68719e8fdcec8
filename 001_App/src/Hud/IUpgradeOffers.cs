namespace Hud
{
    public interface IUpgradeOffers
    {
    }
}
