/// <summary>
/// What a market offer asks for and what it gives, in a grid; the market's prefab carries it in
/// each offer row.
/// </summary>
public sealed class DialogueMarketOfferRewardsContainer : ApplicationViewMonoBehaviour.DialogueMarketOfferRewardsContainerBase
{
}
