/// <summary>
/// A prompt to take one offer, optionally for a placed object, with its costs; the trade menu's
/// prefab carries it beside its widget window.
/// </summary>
public sealed class DialoguePromptPurchase : LifeViewMonoBehaviour.DialoguePromptPurchaseBase
{
}
