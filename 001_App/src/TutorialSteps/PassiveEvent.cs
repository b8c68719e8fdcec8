/*
 * Event context with no fields; its type alone is the signal.
 */
using α=object;
namespace TutorialSteps
{
  public class PassiveEvent : Core.Context
  {
  }
}
