/*
 * Event context carrying a slot kind as its target and an optional untyped payload.
 */
using α = object;
namespace TutorialSteps
{
  public class TargetedEvent : Core.Context
  {
    private Game2.SlotKind target;
    private α payload;
    public Game2.SlotKind GetTarget() {return target;}
    private void SetTarget(Game2.SlotKind o) {target=o;}
    public α GetPayload() {return payload;}
    private void SetPayload(α o) {payload=o;}
    /// <summary>
    /// Chains to the two-argument constructor with a null payload.
    /// </summary>
    public TargetedEvent(Game2.SlotKind o) : this(o, null) {}
    public TargetedEvent(Game2.SlotKind o, α p) {this.SetTarget(o);this.SetPayload(p);}
  }
}
