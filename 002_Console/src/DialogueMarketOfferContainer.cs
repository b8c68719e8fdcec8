/// <summary>
/// One offer of the market's dialogue, with its buttons; the market's prefab carries it for its
/// offer rows and its selected offer.
/// </summary>
public sealed class DialogueMarketOfferContainer : ApplicationViewMonoBehaviour.DialogueMarketOfferContainerBase
{
}
