/*
 * Declares five concrete tutorial-step trees. StandardSkillSet and EmptySkillSet differ only in
 * the scope they return and share SkillSetBase's whole tree. The three classes in Views build
 * their own roots from BehaviourNode parts: ExtendedSkillSet adds production-state layer handling
 * and extra popups, BasicSkillSet keeps the base opening steps with a shorter selector, and
 * MinimalSkillSet returns a single PlaceTileSequence.
 */
using App.Threading;
using App.Views;
using Behaviors;
using Common2;
using Core;
using Game2;
using Text2;
using TutorialSteps;

namespace Nodes {
	public class StandardSkillSet : global::Models.SkillSetBase {
		[System.Runtime.CompilerServices.SpecialName]
		protected override ButtonAction[] GetScope() {
			// A new array on every call, so changing one caller's copy does not affect later
			// trees; the same four actions are listed again in ExtendedSkillSet and BasicSkillSet.
			return new[] { ButtonAction.TradeClick, ButtonAction.TY, ButtonAction.TZ, ButtonAction.Tz };
		}
	}

	public class EmptySkillSet : global::Models.SkillSetBase {
		[System.Runtime.CompilerServices.SpecialName]
		protected override ButtonAction[] GetScope() {
			// Zero-length scope: MainSequenceBehaviour still ends the base tree but receives no
			// ButtonAction values.
			return new ButtonAction[0];
		}
	}
}

namespace Views {
	/// <summary>
	/// Builds its tree directly rather than through SkillSetBase, so GetScope and SkillTreeBuilder
	/// play no part here.
	/// </summary>
	public class ExtendedSkillSet : global::TutorialSteps.BehaviourNode {
		[System.Runtime.CompilerServices.SpecialName]
		public override RuleNode<object> BuildRoot() {
			ButtonAction[] scope = new[] { ButtonAction.TradeClick, ButtonAction.TY, ButtonAction.TZ, ButtonAction.Tz };
			// The leading ObjectFilter sets layer Im from production and tile state. It turns Im
			// on when ProductionStateFilter holds, lets TileFilterSelector choose on or off for
			// building type il, and otherwise turns it off. The il branch under TL also sets code
			// abF when the item count is positive, else abf. After the shared placement and
			// delivery steps, the final selector adds ResourceCheckBehaviour, two popups titled by
			// abg and StateCheckBehaviour.
			return new ObjectSequence(new RuleNode<object>[] {
							new ObjectFilter(new ObjectSelector(new RuleNode<object>[] {
									new BehaviourNode.TypeCheckFilter(new BehaviourNode.ActionTypeFilter(SlotKind.TL, new ObjectSelector(new RuleNode<object>[] {
											new BehaviourNode.ProductionStateFilter(this, new BehaviourNode.SetLayerAction(this, Messages2.Im(), true)),
											new BehaviourNode.BuildingTypeIsFilter(this, ErrorCode.il, new ObjectSequence(new RuleNode<object>[] {
													new BehaviourNode.TileFilterSelector(this, new BehaviourNode.SetLayerAction(this, Messages2.Im(), true), new BehaviourNode.SetLayerAction(this, Messages2.Im(), false)),
													new ObjectSelector(new RuleNode<object>[] {
															new BehaviourNode.ItemCountPositiveCheck(this, new PredicateSet.SetCodeHandler(Messages2.abF(), this)),
															new PredicateSet.SetCodeHandler(Messages2.abf(), this)
													})
											})),
											new BehaviourNode.SetLayerAction(this, Messages2.Im(), false)
									}))),
									new PredicateSet.KxItemFilter(new ObjectSelector(new RuleNode<object>[] {
											new BehaviourNode.ProductionStateFilter(this, new BehaviourNode.SetLayerAction(this, Messages2.Im(), true)),
											new BehaviourNode.BuildingTypeIsFilter(this, ErrorCode.il, new BehaviourNode.TileFilterSelector(this, new BehaviourNode.SetLayerAction(this, Messages2.Im(), true), new BehaviourNode.SetLayerAction(this, Messages2.Im(), false))),
											new BehaviourNode.SetLayerAction(this, Messages2.Im(), false)
									})),
									new BehaviourNode.ProducingStateFilter(this, new ObjectSelector(new RuleNode<object>[] {
											new BehaviourNode.ActionTypeFilter(SlotKind.TK, new BehaviourNode.ShowPositionedMessageAction(this, Messages2.abG(), ClientConfig.Zero, DirectionOffsets.UpBack))
									}))
							})),
							new BehaviourNode.BuildingPlacementBehaviour(this),
							new BehaviourNode.PlaceTileSequence(this),
							new BehaviourNode.ScaleUpCellBehaviour(this),
							new BehaviourNode.ScaleCellBehaviour(this),
							new BehaviourNode.DeliveryQueueBehaviour(this, Messages2.abD()),
							new ObjectSelector(new RuleNode<object>[] {
									new BehaviourNode.ResourceCheckBehaviour(this),
									new BehaviourNode.EntityPopupBehaviour(this),
									new BehaviourNode.SelectTileByNameSequence(this, Messages2.Ut(), Messages2.abe()),
									new BehaviourNode.ResourceRequirementCheck(this),
									new BehaviourNode.GatedBehaviour(this),
									new BehaviourNode.MainSequenceBehaviour(this, scope),
									new BehaviourNode.PopupInfoProductionBehaviour(Messages2.abg(), this, Messages2.abH()),
									new BehaviourNode.PopupInfoSimpleBehaviour(Messages2.abg(), this),
									new BehaviourNode.StateCheckBehaviour(this)
							})
					});
		}
	}

	public class BasicSkillSet : global::TutorialSteps.BehaviourNode {
		[System.Runtime.CompilerServices.SpecialName]
		public override RuleNode<object> BuildRoot() {
			ButtonAction[] scope = new[] { ButtonAction.TradeClick, ButtonAction.TY, ButtonAction.TZ, ButtonAction.Tz };
			// Same four opening steps as SkillSetBase, but with no delivery queue, dual branch or
			// effect filter, and SelectTileByNameSequence takes abh instead of abe.
			return new ObjectSequence(new RuleNode<object>[] {
							new BehaviourNode.ConstructionOverlayBehaviour(this, Messages2.abc()),
							new BehaviourNode.PlaceTileSequence(this),
							new BehaviourNode.ScaleUpCellBehaviour(this),
							new BehaviourNode.ScaleCellBehaviour(this),
							new ObjectSelector(new RuleNode<object>[] {
									new BehaviourNode.EntityPopupBehaviour(this),
									new BehaviourNode.SelectTileByNameSequence(this, Messages2.Ut(), Messages2.abh()),
									new BehaviourNode.ResourceRequirementCheck(this),
									new BehaviourNode.GatedBehaviour(this),
									new BehaviourNode.MainSequenceBehaviour(this, scope)
							})
					});
		}
	}

	public class MinimalSkillSet : global::TutorialSteps.BehaviourNode {
		[System.Runtime.CompilerServices.SpecialName]
		public override RuleNode<object> BuildRoot() {
			// The whole tree is this one sequence, with no selector and no scope.
			return new BehaviourNode.PlaceTileSequence(this);
		}
	}
}
