/// <summary>
/// A dialogue row that shows one item and its count; the inventory's item tiles carry it.
/// </summary>
public sealed class DialogueRootItemContainer : LifeViewMonoBehaviour.DialogueRootItemContainerBase
{
}
