/*
 * Forwards a context through a forwarder built on a rule node. When built from a behaviour node,
 * Dispatch first points that behaviour at the given map item.
 */
using α = object;

namespace Game2
{
  public class EventDispatcher
  {
    private readonly App.Scenes.Forwarder forwarder;
    private readonly TutorialSteps.BehaviourNode behaviour;

    public EventDispatcher(App.Threading.RuleNode<α> o) {forwarder = new App.Scenes.Forwarder(o);}

    public EventDispatcher(TutorialSteps.BehaviourNode o) {
      // The forwarder runs the root built by this behaviour, so the target set in Dispatch belongs
      // to the same tree that receives the context.
      this.forwarder=new App.Scenes.Forwarder(o.BuildRoot()); this.behaviour=o;}

    public void Dispatch(Nodes.MapItem c, Core.Context o)
    {
      if (this.behaviour != null)
        this.behaviour.SetTarget(c);
      this.forwarder.Forward(o);
    }
  }
}
