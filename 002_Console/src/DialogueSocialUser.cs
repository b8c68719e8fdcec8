/// <summary>
/// One friend's card in the friends list; the list's card template carries it.
/// </summary>
public sealed class DialogueSocialUser : ApplicationViewMonoBehaviour.DialogueSocialUserBase
{
}
