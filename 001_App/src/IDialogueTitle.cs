public interface IDialogueTitle
{
}
