/*
 * A mediator that registers for Refreshed messages when activated and takes no action on any
 * message it receives.
 */
using App.Actions;
using App.Threading;
using Configuration;
using Nodes;
using UnityEngine;

namespace Features
{
  public sealed class DeviceGenerationGate : ViewMediator<DeviceGenerationGate>
  {
    private iPhoneGeneration[] generations = new iPhoneGeneration[7]
    {
      iPhoneGeneration.iPhone3G,
      iPhoneGeneration.iPhone3GS,
      iPhoneGeneration.iPad1Gen,
      iPhoneGeneration.iPodTouch1Gen,
      iPhoneGeneration.iPodTouch2Gen,
      iPhoneGeneration.iPodTouch3Gen,
      iPhoneGeneration.iPodTouch4Gen
    };

    public override void Activate()
    {
      ((Context<DeviceGenerationGate>) this).GetContext().Attach(this, new string[1]{EventKey<Refreshed>.BCc});
    }

    public override void HandleMessage(IMessage message)
    {
    }
  }
}
