/// <summary>
/// The inventory dialogue: a category button per storage group and a tile per stored item; the
/// inventory's prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueInventory : ApplicationViewMonoBehaviour.DialogueInventoryBase
{
}
