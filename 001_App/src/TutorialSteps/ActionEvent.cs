/*
 * Event context that carries a source item, an amount, a maximum and a kind byte.
 */
using System;
using α = object;
namespace TutorialSteps
{
  public class ActionEvent : Core.Context
  {
    public AnimationData.SecondaryItem source;
    public System.Int32 amount;
    public int maxAmount;
    public System.Byte kind;
  }
}
