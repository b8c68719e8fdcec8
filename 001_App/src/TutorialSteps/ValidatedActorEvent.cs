using System;
using α = object;
namespace TutorialSteps
{
  /// <summary>
  /// Accepts only a unit whose bonus has category Jn. Any other category throws ArgumentException.
  /// A null unit throws before the check.
  /// </summary>
  public class ValidatedActorEvent : Core.Context
  {
    private Nodes.Unit actor;
    /// @exception ArgumentException If the model's category is not the expected one.
    public ValidatedActorEvent(Nodes.Unit o) {if(((Core.ModelEntity)o.GetBonus()).Category!=Core.ShortcutKey.Jn)throw new System.ArgumentException(Text2.Messages2.io());this.SetActor(o);}
    public Nodes.Unit GetActor() {return actor;}
    private void SetActor(Nodes.Unit o) {actor=o;}
  }
}
