/*
 * Defines the shared tutorial-step tree for skill sets. It is a fixed sequence of construction,
 * placement, scaling, delivery and branching behaviours, followed by a selector of popups,
 * building-type branches and the main sequence. Subclasses change only the ButtonAction scope
 * handed to MainSequenceBehaviour at the end. Effect placement is split into SkillTreeBuilder,
 * wrapped in ObjectFilter and KxOrKyFilter.
 */
using App.Threading;
using Archive;
using Behaviors;
using Common2;
using Core;
using Game2;
using Text2;
using TutorialSteps;

namespace Models {
    public abstract class SkillSetBase : global::TutorialSteps.BehaviourNode {
        /// <summary>
        /// Called on every BuildRoot; StandardSkillSet returns four actions and EmptySkillSet none.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected abstract ButtonAction[] GetScope();

        [System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> BuildRoot() {
            // Under KxItemFilter the two cases mirror each other: building type il turns layer Im
            // on and sets the UV children inactive, while the other case turns Im off and sets the
            // children active, in both cases layer first.
            return new ObjectSequence(new RuleNode<object>[] {
							new BehaviourNode.ConstructionOverlayBehaviour(this, Messages2.abc()),
							new BehaviourNode.PlaceTileSequence(this),
							new BehaviourNode.ScaleUpCellBehaviour(this),
							new BehaviourNode.ScaleCellBehaviour(this),
							new BehaviourNode.DeliveryQueueBehaviour(this, Messages2.abD()),
							new BehaviourNode.DualBranchBehaviour(this),
							new ObjectFilter(new PredicateSet.KxOrKyFilter(new SkillSetBase.SkillTreeBuilder(this, null))),
							new ObjectSelector(new RuleNode<object>[] {
									new BehaviourNode.EntityPopupBehaviour(this),
									new BehaviourNode.BuildingTypeIsFilter(this, ErrorCode.iP, new ObjectSelector(new RuleNode<object>[] {
											new BehaviourNode.ActionTypeFilter(SlotKind.TK, new BehaviourNode.RequestProductionAction(this, ShortcutKey.JN)),
											new PredicateSet.ErFilter(new BehaviourNode.RewardOwnerFilter(this, new ObjectSelector(new RuleNode<object>[] {
													new PredicateSet.ErNjLuFilter(new BehaviourNode.SendTileDataAction(this, Messages2.UX(), Messages2.abd(), string.Empty, Messages2.abE())),
													new PredicateSet.ErMemberFilter(EffectTable.my, new BehaviourNode.CheckDeliveryAction(this)),
													new BehaviourNode.ShowResultAction(this, Messages2.uU(), Messages2.uu())
											})))
									})),
									new PredicateSet.KxItemFilter(new ObjectSelector(new RuleNode<object>[] {
											new BehaviourNode.BuildingTypeIsFilter(this, ErrorCode.il, new ObjectSequence(new RuleNode<object>[] {
													new BehaviourNode.SetLayerAction(this, Messages2.Im(), true),
													new BehaviourNode.SetChildrenActiveAction(this, Messages2.UV(), false)
											})),
											new ObjectSequence(new RuleNode<object>[] {
													new BehaviourNode.SetLayerAction(this, Messages2.Im(), false),
													new BehaviourNode.SetChildrenActiveAction(this, Messages2.UV(), true)
											})
									})),
									new BehaviourNode.SelectTileByNameSequence(this, Messages2.Ut(), Messages2.abe()),
									new BehaviourNode.ResourceRequirementCheck(this),
									new BehaviourNode.GatedBehaviour(this),
									new BehaviourNode.MainSequenceBehaviour(this, GetScope())
							})
					});
        }
        
        /// <summary>
        /// A selector whose only child is gated on building type iP; BuildRoot passes null for
        /// args.
        /// </summary>
        private class SkillTreeBuilder : ObjectSelector {
            /// <summary>
            /// Effect offsets are the second ClientConfig component. For a valid item, tile 8714
            /// uses -1.15, tile 8736 uses -1.4 and any other tile -1.8. Effect aEe uses -1.8 when
            /// the item count is at least 1. Effect aEF uses -1.8 for tile 8729 and -0.9 otherwise.
            /// </summary>
            public SkillTreeBuilder(BehaviourNode node, object[] args) : base(new RuleNode<object>[] {
						new BehaviourNode.BuildingTypeIsFilter(node, ErrorCode.iP, new ObjectSelector(new RuleNode<object>[] {
								new BehaviourNode.ItemValidityCheck(node, new ObjectSelector(new RuleNode<object>[] {
										new BehaviourNode.TileIdFilter(node, 8714, new BehaviourNode.ShowEffectAction(node, Messages2.aEE(), new ClientConfig(0f, -1.15f, 0f))),
										new BehaviourNode.TileIdFilter(node, 8736, new BehaviourNode.ShowEffectAction(node, Messages2.aEE(), new ClientConfig(0f, -1.4f, 0f))),
										new BehaviourNode.ShowEffectAction(node, Messages2.aEE(), new ClientConfig(0f, -1.8f, 0f)),
								})),
								new BehaviourNode.ItemCountAtLeastFilter(node, 1, new BehaviourNode.ShowEffectAction(node, Messages2.aEe(), new ClientConfig(0f, -1.8f, 0f))),
								new ObjectSelector(new RuleNode<object>[] {
										new BehaviourNode.TileIdFilter(node, 8729, new BehaviourNode.ShowEffectAction(node, Messages2.aEF(), new ClientConfig(0f, -1.8f, 0f))),
										new BehaviourNode.ShowEffectAction(node, Messages2.aEF(), new ClientConfig(0f, -0.9f, 0f))
								})
						}))
				}) { }
        }
    }
}
