/// <summary>
/// The settings dialogue; the settings prefab carries it beside its widget window.
/// </summary>
public sealed class DialogueSetting : ApplicationViewMonoBehaviour.DialogueSettingBase
{
}
