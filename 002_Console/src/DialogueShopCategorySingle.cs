/// <summary>
/// The build shop's page of one category: its offer rows in a grid; the shop category's prefab
/// carries it beside its widget window.
/// </summary>
public sealed class DialogueShopCategorySingle : ApplicationViewMonoBehaviour.DialogueShopCategorySingleBase
{
}
