namespace TutorialSteps
{
    /// <summary>
    /// Base of the tutorial behaviour sets (BehaviourNode). Nothing is called through it.
    /// </summary>
    public abstract class TutorialStepBase
    {
    }
}
