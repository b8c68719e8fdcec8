/// <summary>
/// One checkbox of a choice of the settings, with the text it stands for.
/// </summary>
public sealed class DialogueSettingCheckboxItem : ApplicationViewMonoBehaviour.DialogueSettingCheckboxItemBase
{
}
