/*
 * Describes a move order for one entity: a target unit, a signed speed, a locked flag and a queued
 * flag. The constructor leaves the command unlocked and unqueued.
 */
using α = object;

namespace Game2
{
  public sealed class MoveCommand
  {
    private Handlers.QuantifiedNode entity;
    private Nodes.Unit target;
    private float speed;
    private bool locked;
    private bool queued;

    public Handlers.QuantifiedNode GetEntity() {return entity;}
    private void SetEntity(Handlers.QuantifiedNode o) {entity=o;}
    public Nodes.Unit GetTarget() {return target;}
    private void SetTarget(Nodes.Unit o) {target=o;}
    public float GetSpeed() {return speed;}
    public void SetSpeed(float o) {speed=o;}
    public bool IsLocked() {return locked;}
    private void SetLocked(bool o) {locked=o;}
    public bool IsQueued() {return queued;}
    public void SetQueued(bool o) {queued=o;}
    /// <summary>
    /// A negative speed means backward motion; a speed of -2 reports backward, while 0 does not.
    /// </summary>
    public bool IsBackward() {return GetSpeed()<0f;}
    public MoveCommand(Handlers.QuantifiedNode tile) {this.SetEntity(tile);this.SetLocked(false);SetQueued(false);}
    /// <summary>
    /// Start binds the target and speed and locks the command. The locked setter is private, so
    /// nothing in this class unlocks it again.
    /// </summary>
    public void Start(Nodes.Unit owner,float inertia) {this.SetTarget(owner);this.SetSpeed(inertia);this.SetLocked(true);}
    public bool HasTarget() {return null!=(Sessions.MessageBase)GetTarget();}
  }
}
