/*
 * Builds the level-up binder's rule tree from ActorBinderBase's nested guards and actions, which
 * act on the LevelUpRewardController set through SetTarget when they run.
 */
using App.Threading;
using Behaviors;
using Features;
using Game2;
using Text2;

namespace App.Scenery {
    public sealed class SimpleBehaviorSet : Features.ActorBinderBase {

        // Methods
        [System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> Behaviors() {
            // Three branches. First, a ChildAttached message whose child has category Jr is
            // labelled us when its display name equals Messages2.ft(), or uT when
            // HasValidPathFilter passes. Second, button codes Tu and TV stop, and tb stops then
            // waits. Third, an ItemReceived tagged with this target passes the turn under
            // EgModeFilter(true), or aborts.
            return new ObjectSelector(new RuleNode<object>[] {
					new PredicateSet.EcWrappedFilter(new ActorBinderBase.IsActiveKindFilter(
							new ObjectSelector(new RuleNode<object>[] {
									new ActorBinderBase.NameEqualsBehavior(Messages2.ft(), new ActorBinderBase.SetUnitLabelAction(this, Messages2.us())),
									new ActorBinderBase.HasValidPathFilter(new ActorBinderBase.SetUnitLabelAction(this, Messages2.uT()))
							})
					)),
					new PredicateSet.GsFilter(new ObjectSelector(new RuleNode<object>[] {
							new PredicateSet.GsCodeFilter(ButtonAction.Tu, new ActorBinderBase.StopAction(this)),
							new PredicateSet.GsCodeFilter(ButtonAction.TV, new ActorBinderBase.StopAction(this)),
							new PredicateSet.GsCodeFilter(ButtonAction.tb, new ObjectSequence(new RuleNode<object>[] {
									new ActorBinderBase.StopAction(this),
									new ActorBinderBase.WaitAction(this)
							}))
					})),
					new PredicateSet.EgFilter(new ActorBinderBase.OwnerCheckBehavior(this, new ObjectSelector(new RuleNode<object>[] {
									new PredicateSet.EgModeFilter(true, new ActorBinderBase.PassTurnAction(this)),
									new ActorBinderBase.AbortAction(this)
							}))
					)
			});
        }


    }

}
