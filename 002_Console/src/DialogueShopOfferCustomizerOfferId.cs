/// <summary>
/// Gives the shop's offers of some definitions a row prefab of their own (the offer wall's row);
/// the shop category's prefab carries it beside its filter.
/// </summary>
public sealed class DialogueShopOfferCustomizerOfferId : ApplicationViewMonoBehaviour.DialogueShopOfferCustomizerOfferIdBase
{
}
