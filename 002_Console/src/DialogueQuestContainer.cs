/// <summary>
/// One quest's row in the quest book; the quest book's prefab carries it for its ready rows, whose
/// button claims the quest, and its open rows.
/// </summary>
public sealed class DialogueQuestContainer : ApplicationViewMonoBehaviour.DialogueQuestContainerBase
{
}
