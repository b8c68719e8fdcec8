/*
 * Event context wrapping one message component, matched by its runtime type.
 */
using α = object;
namespace TutorialSteps
{
  public sealed class ComponentMessage : Core.Context
  {
    public App.Threading.IMessage component;
  }
}
