namespace TutorialSteps
{
    public abstract class TutorialStepBase
    {
    }
}
