/*
 * Event context that carries an actor unit together with the context it was chained from.
 */
using α = object;
namespace TutorialSteps
{
  public class ChainedActorEvent : Core.Context
  {
    private Nodes.Unit actor;
    private Core.Context parent;
    public Nodes.Unit GetActor() {return actor;}
    public void SetActor(Nodes.Unit o) {actor=o;}
    public Core.Context GetParent() {return parent;}
    public void SetParent(Core.Context o) {parent=o;}
  }
}
