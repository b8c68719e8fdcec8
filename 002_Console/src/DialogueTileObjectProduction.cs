/// <summary>
/// An idle object's panel (kind UV) with a trade button for each of its upgrades that the player
/// can take or is short of; the panel's prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueTileObjectProduction : ApplicationViewMonoBehaviour.DialogueTileObjectProductionBase
{
}
