/// <summary>
/// One offer row of a shop category, with its buy button; the shop category's prefab carries it
/// for its rows.
/// </summary>
public sealed class DialogueShopOfferContainer : ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase
{
}
