/// <summary>
/// A switch of the settings (music, sound effects, cloud): its toggle writes the setting it names.
/// </summary>
public sealed class DialogueSettingToggleContainer : ApplicationViewMonoBehaviour.DialogueSettingToggleContainerBase
{
}
