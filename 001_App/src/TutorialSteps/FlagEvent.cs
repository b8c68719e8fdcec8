/*
 * Event context carrying a single boolean for whether something is active.
 */
using System;
using α = object;
namespace TutorialSteps
{
  public class FlagEvent : Core.Context {public System.Boolean isActive;}
}
