/*
 * Event context holding one move command, fixed at construction because its setter is private.
 */
using α = object;

namespace TutorialSteps
{
  public class MoveOrderEvent : Core.Context
  {
    private Game2.MoveCommand move;
    public MoveOrderEvent(Game2.MoveCommand o) {this.SetMove(o);}
    public Game2.MoveCommand GetMove() {return move;}
    private void SetMove(Game2.MoveCommand o) {move=o;}
  }
}
