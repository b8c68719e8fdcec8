/// <summary>
/// A prompt: a title, the view data of a definition if it is given one, and buttons; the
/// prompts' prefabs carry it beside their widget window.
/// </summary>
public sealed class DialoguePromptDefinition : LifeViewMonoBehaviour.DialoguePromptDefinitionBase
{
}
