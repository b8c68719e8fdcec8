/// <summary>
/// The player's HUD dialogue; the HUD prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueHudPlayer : ApplicationViewMonoBehaviour.DialogueHudPlayerBase
{
}
