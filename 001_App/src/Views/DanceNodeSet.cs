/*
 * Builds a step that first runs PlaceTileSequence and then a selector that tries, in order, the
 * entity popup, a JrFilter around SetChildrenActiveRecursiveAction with false, and DanceAction for
 * TK actions. DanceAction dispatches a SceneRequest holding a DataWidget made from the owner, its
 * scope and five Messages2 strings.
 */
namespace Views
{
    public class DanceNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::Game2.PredicateSet.JrFilter(new global::TutorialSteps.BehaviourNode.SetChildrenActiveRecursiveAction(this, false)),
                    new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                        global::Game2.SlotKind.TK,
                        new DanceNodeSet.DanceAction(this)
                    )
                )
            );
        }


        internal sealed class DanceAction : global::Behaviors.ObjectActionRule
        {
            /// <summary>
            /// The scope is cast to ServiceLocator&lt;TrackerBase&gt; and the result of its A() to
            /// Dispatcher; either cast throws InvalidCastException if the runtime type differs. A
            /// new widget is created on every run.
            /// </summary>
            public DanceAction(global::TutorialSteps.BehaviourNode owner)
                : base(message =>
                {
                    ((global::Logging.Dispatcher)((global::App.Threading.ServiceLocator<global::Configuration.TrackerBase>)owner.GetScope()).A())
                        .A((global::App.Threading.IMessage)new global::Hud.SceneRequest(
                            new global::AnimationData.DataWidget(owner, owner.GetScope(),
                                Text2.Messages2.aeD(), Text2.Messages2.aed(), Text2.Messages2.gz(), Text2.Messages2.HA(), Text2.Messages2.fV()),
                            owner, null)
                    );
                })
            {
            }
        }
    }
}
