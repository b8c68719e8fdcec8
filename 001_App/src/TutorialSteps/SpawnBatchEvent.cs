/*
 * Event context carrying target components, an array of spawn nodes and an untyped payload, all
 * fixed at construction because the setters are private.
 */
using α = object;

namespace TutorialSteps
{
  public class SpawnBatchEvent : Core.Context
  {
    private System.Collections.Generic.IEnumerable<Models.Component2> targets;
    private Handlers.QuantifiedNode[] spawns;
    private α payload;
    /// <summary>
    /// The targets are kept as the given enumerable, not copied, so a lazy sequence is evaluated
    /// again each time a reader enumerates it.
    /// </summary>
    public SpawnBatchEvent(System.Collections.Generic.IEnumerable<Models.Component2> o, Handlers.QuantifiedNode[] p, α q) {this.SetTargets(o);this.SetSpawns(p);this.SetPayload(q);}
    public System.Collections.Generic.IEnumerable<Models.Component2> GetTargets() {return targets;}
    private void SetTargets(System.Collections.Generic.IEnumerable<Models.Component2> o) {targets=o;}
    public Handlers.QuantifiedNode[] GetSpawns() {return spawns;}
    private void SetSpawns(Handlers.QuantifiedNode[] o) {spawns=o;}
    public α GetPayload() {return payload;}
    private void SetPayload(α o) {payload=o;}
  }
}
