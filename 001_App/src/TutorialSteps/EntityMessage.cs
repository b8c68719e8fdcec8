/*
 * Event context carrying one quantified node as its entity.
 */
using α = object;
namespace TutorialSteps
{
  public sealed class EntityMessage : Core.Context
  {
    public Handlers.QuantifiedNode entity;
  }
}
