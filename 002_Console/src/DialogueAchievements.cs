/// <summary>
/// The achievements window's dialogue, a row for each achievement from its finished or its
/// unfinished row template; the window's prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueAchievements : ApplicationViewMonoBehaviour.DialogueAchievementsBase
{
}
