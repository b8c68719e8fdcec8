/// <summary>
/// The migration window's dialogue; the migration prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueMigration : ApplicationViewMonoBehaviour.DialogueMigrationBase
{
}
