/// <summary>
/// The market's offers: a container for each offer in a grid and the selected one; the market's
/// prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueMarketOffers : ApplicationViewMonoBehaviour.DialogueMarketOffersBase
{
}
