/// <summary>
/// A choice of the settings among texts (the language): the chosen checkbox's text becomes the
/// setting's value.
/// </summary>
public sealed class DialogueSettingCheckboxStringContainer : ApplicationViewMonoBehaviour.DialogueSettingCheckboxStringContainerBase
{
}
