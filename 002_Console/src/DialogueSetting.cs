/// <summary>
/// The settings dialogue: one of its windows (overview, code input, support, backup, imprint) at a
/// time; the settings' prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueSetting : ApplicationViewMonoBehaviour.DialogueSettingBase
{
}
