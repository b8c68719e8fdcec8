/*
 * Event context carrying a single error code as its condition.
 */
using α = object;
namespace TutorialSteps
{
  public class ConditionEvent : Core.Context
  {
    public Core.ErrorCode condition;
  }
}
