/// <summary>
/// The quest book: a row for each quest that is new, running or done; the quest book's prefab
/// carries it beside its widget window.
/// </summary>
public sealed class DialogueQuestBook : ApplicationViewMonoBehaviour.DialogueQuestBookBase
{
}
