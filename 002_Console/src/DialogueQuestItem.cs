/// <summary>
/// A quest's window: the story rules show it for a quest that is ready to claim, whose claim
/// button claims it.
/// </summary>
public sealed class DialogueQuestItem : ApplicationViewMonoBehaviour.DialogueQuestItemBase
{
}
