/*
 * Looks up a Component2 by componentId in the scope store's Section12 registry and sends an
 * ItemRequest for it through the owner's controller. A PlaceRequest for the given unit is sent
 * only when that request's Callback runs, and its location from the scope counters' GetItem() and
 * the owner's target are read at that moment.
 */
namespace App.Scenery
{
    internal sealed class FaceTargetAction : global::Behaviors.ObjectActionRule
    {
        public FaceTargetAction(uint componentId, global::TutorialSteps.BehaviourNode owner)
            : base(message =>
            {
                global::Models.Component2 component = ((global::Handlers.EntityRegistry<global::Models.Component2>)((global::Configuration.TrackerBase)owner.GetScope()).Store().Section12()).Find(componentId);

                owner.GetController().A((global::App.Threading.IRequest)new global::Commands.ItemRequest()
                {
                    Item = component,
                    Callback = unit => owner.GetController().A((global::App.Threading.IRequest)new global::Messages.PlaceRequest()
                    {
                        source = unit,
                        location = ((global::Configuration.TrackerBase)owner.GetScope()).Context().Counters().GetItem(),
                        target = owner.GetTarget()
                    })
                });
            })
        {
        }
    }
}
