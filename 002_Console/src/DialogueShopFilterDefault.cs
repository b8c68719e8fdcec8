/// <summary>
/// Picks a shop category's offers by their state and tags each with its row prefab; the shop
/// category's prefab carries it.
/// </summary>
public sealed class DialogueShopFilterDefault : ApplicationViewMonoBehaviour.DialogueShopFilterDefaultBase
{
}
