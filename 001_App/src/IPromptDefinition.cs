public interface IPromptDefinition
{
}
