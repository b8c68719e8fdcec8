/// <summary>
/// A placed object's countdown panel (its construction by default) with a speed-up button for
/// each speed-up offer; the panel's prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueTileObjectPending : ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase
{
}
