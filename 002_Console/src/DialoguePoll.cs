/// <summary>
/// The feedback poll's dialogue (a choice, then a text to send); its prefab carries it beside its
/// widget window.
/// </summary>
public sealed class DialoguePoll : ApplicationViewMonoBehaviour.DialoguePollBase
{
}
