public interface IDialoguePrompt
{
}
