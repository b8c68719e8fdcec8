/// <summary>
/// The rating poll's dialogue (a rating, then feedback and an e-mail address); its prefab carries
/// it beside its widget window.
/// </summary>
public sealed class DialogueRatingPoll : ApplicationViewMonoBehaviour.DialogueRatingPollBase
{
}
