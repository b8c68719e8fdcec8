/// <summary>
/// The backup window's dialogue; the backup prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueBackupUpload : ApplicationViewMonoBehaviour.DialogueBackupUploadBase
{
}
