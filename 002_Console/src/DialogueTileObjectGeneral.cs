/// <summary>
/// A placed object's panel with its production offers, one per trade button; the panel's prefab
/// carries it beside its widget window.
/// </summary>
public sealed class DialogueTileObjectGeneral : ApplicationViewMonoBehaviour.DialogueTileObjectGeneralBase
{
}
