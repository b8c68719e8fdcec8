/// <summary>
/// One achievement's row in the achievements window; the window's finished and unfinished row
/// templates carry it.
/// </summary>
public sealed class DialogueAchievementItem : ApplicationViewMonoBehaviour.DialogueAchievementItemBase
{
}
