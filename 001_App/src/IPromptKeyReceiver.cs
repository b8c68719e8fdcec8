public interface IPromptKeyReceiver
{
}
