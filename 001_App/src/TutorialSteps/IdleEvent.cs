using α = object;
namespace TutorialSteps
{
  /// @~english
  /// Event without data.
  /// @~french
  /// Evénement sans donnée.
  /// @~
  public class IdleEvent : Core.Context{}
}
