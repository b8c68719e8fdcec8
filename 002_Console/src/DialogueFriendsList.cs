/// <summary>
/// The friends list dialogue; the friends list prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueFriendsList : ApplicationViewMonoBehaviour.DialogueFriendsListBase
{
}
