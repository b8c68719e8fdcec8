/*
 * Builds the rule tree this binder hands out from Behaviors(). Five top-level branches sit under
 * one ObjectSelector, and each begins with a message or input filter and ends in nested actions of
 * ActionBinderBase that act on the bound StoryRewardController. Actions look up the subject only
 * when they run, so it must be set before any of them runs, not before the tree is built. Several
 * actions share the binder's selected record: SelectEntryAction, SelectNodeAction and
 * ApplyHGAction store it, and IssueRequestAction reads it later.
 */
using App.Threading;
using Behaviors;
using Core;
using Features;
using Game2;
using Text2;

namespace App.Scenery {
    /// <summary>
    /// Adds no state of its own: the subject and the selected record live in ActionBinderBase, and
    /// only the tree is defined here.
    /// </summary>
    public sealed class DefaultBehaviorSet : Features.ActionBinderBase {
        // Methods
        [System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> Behaviors() {
            // The array size must equal the number of slots filled below. A slot left unfilled
            // would stay null inside the ObjectSelector.
            RuleNode<object>[] rules = new RuleNode<object>[5];
            // Slot 0: a ComponentMessage carrying RewardTextData has its rewardText copied onto
            // the subject with SetTag.
            rules[0] = new Features.ActionBinderBase.FJTargetFilter(new Features.ActionBinderBase.ApplyValueAction(this));
            // Slot 1: a ResponseData message stores its Origin as the selected record, then adds
            // an item loader for that Origin labelled with the response's Tag.
            rules[1] = new ActionBinderBase.IsHGTargetFilter(new ActionBinderBase.ApplyHGAction(this));
            // target is the same array object as rules, not a copy, so the write through
            // target[index] below fills rules[2].
            RuleNode<object>[] target = rules;
            int index = 2;
            // The two ShortcutKey values given to DtListFilter, which wraps the whole slot-2
            // branch.
            ShortcutKey[] keys = new[] { ShortcutKey.Jr, ShortcutKey.JS };
            // Slot 2 splits by Quality. iH is gated by FlagCheckBehavior(false), whose predicate
            // holds when Subject().Deactivate() returns false, and then matches the element's
            // container tag against Messages2.ur() or uS(). ii resets, opens the menu, then either
            // applies label ug behind NameTextFilter or shows the story view with uH. iI sits
            // behind DpNotOwnerFilter(iH) and repeats the ur sequence. Each tag-matched sequence
            // opens the menu, then selects the entry, then applies label uG, so the element is
            // stored as the selection before its loader is added.
            target[index] = new PredicateSet.ECWrappedFilter(new PredicateSet.DtListFilter(keys, new ObjectSelector(new RuleNode<object>[] {
								new PredicateSet.DpNameFilter(Quality.iH, new ActionBinderBase.FlagCheckBehavior(this, false, new ObjectSelector(new RuleNode<object>[] {
										new ActionBinderBase.NameMatchBehavior(Messages2.ur(), new ObjectSequence(new RuleNode<object>[] {
												new ActionBinderBase.OpenMenuAction(this),
												new ActionBinderBase.SelectEntryAction(this),
												new ActionBinderBase.ApplyEntryLabelAction(this, Messages2.uG())
										})),
										new ActionBinderBase.NameMatchBehavior(Messages2.uS(), new ObjectSequence(new RuleNode<object>[] {
												new ActionBinderBase.OpenMenuAction(this),
												new ActionBinderBase.SelectEntryAction(this),
												new ActionBinderBase.ApplyEntryLabelAction(this, Messages2.uG())
										}))
								}))),
								new PredicateSet.DpNameFilter(Quality.ii, new ObjectSequence(new RuleNode<object>[] {
										new ActionBinderBase.ResetAction(this),
										new ActionBinderBase.OpenMenuAction(this),
										new ObjectSelector(new RuleNode<object>[] {
												new PredicateSet.NameTextFilter(new ActionBinderBase.ApplyEntryLabelAction(this, Messages2.ug())),
												new ActionBinderBase.SetEntryLabelAction(this, Messages2.uH())
										})
								})),
								new PredicateSet.DpNameFilter(Quality.iI, new PredicateSet.DpNotOwnerFilter(Quality.iH, new ActionBinderBase.NameMatchBehavior(Messages2.ur(), new ObjectSequence(new RuleNode<object>[] {
										new ActionBinderBase.OpenMenuAction(this),
										new ActionBinderBase.SelectEntryAction(this),
										new ActionBinderBase.ApplyEntryLabelAction(this, Messages2.uG())
								}))))
						})));
            // Slot 3: an ItemReceived message passes OwnerMatchBehavior only when its Tag is this
            // binder's subject instance. The inner selector lists HideAction behind
            // EgModeFilter(true), with ShowAction after it.
            rules[3] = new PredicateSet.EgFilter(new ActionBinderBase.OwnerMatchBehavior(this, new ObjectSequence(new RuleNode<object>[] {
									new ObjectSelector(new RuleNode<object>[] {
											new PredicateSet.EgModeFilter(true, new ActionBinderBase.HideAction(this)),
											new ActionBinderBase.ShowAction(this)
									})
							})));
            // Slot 4 keys on ButtonAction codes. Tu and TV reset. TW stores the payload record,
            // closes the story loader and opens the menu, then labels by Quality: iH with uG, iI
            // with uh, and ii with ug when its container has a title, else shows the story view
            // with uH. TradeClick requests the stored record for iH and the payload record for ii,
            // and otherwise resets. For tb and ta, a LevelLink payload leads to spawning or
            // casting, while a TimedRecord payload is requested, cancelled and made active.
            rules[4] = new PredicateSet.GsFilter(new ObjectSelector(new RuleNode<object>[] {
							new PredicateSet.GsCodeFilter(ButtonAction.Tu, new ActionBinderBase.ResetAction(this)),
							new PredicateSet.GsCodeFilter(ButtonAction.TV, new ActionBinderBase.ResetAction(this)),
							new PredicateSet.GsCodeFilter(ButtonAction.TW, new ObjectSequence(new RuleNode<object>[] {
									new ActionBinderBase.SelectNodeAction(this),
									new ActionBinderBase.SubmitAction(this),
									new ActionBinderBase.OpenMenuAction(this),
									new ObjectSelector(new RuleNode<object>[] {
											new ActionBinderBase.MatchNodeBehavior(Quality.iH, new ActionBinderBase.ApplyNodeLabelAction(this, Messages2.uG())),
											new ActionBinderBase.MatchNodeBehavior(Quality.iI, new ActionBinderBase.ApplyNodeLabelAction(this, Messages2.uh())),
											new ActionBinderBase.MatchNodeBehavior(Quality.ii, new ObjectSelector(new RuleNode<object>[] {
													new ActionBinderBase.HasNamedNodeFilter(new ActionBinderBase.ApplyNodeLabelAction(this, Messages2.ug())),
													new ActionBinderBase.SetNodeLabelAction(this, Messages2.uH())
											}))
									})
							})),
							new PredicateSet.GsCodeFilter(ButtonAction.Tv, new ObjectSequence(new RuleNode<object>[] {
									new ActionBinderBase.ResetAction(this),
									new ActionBinderBase.OpenMenuAction(this),
									new ObjectSelector(new RuleNode<object>[] {
											new ActionBinderBase.MatchNodeBehavior(Quality.ii, new ActionBinderBase.SetNodeLabelAction(this, Messages2.uH())),
											new ActionBinderBase.ApplyNodeLabelAction(this, Messages2.uh())
									})
							})),
							new PredicateSet.GsCodeFilter(ButtonAction.TradeClick, new ObjectSelector(new RuleNode<object>[] {
									new ActionBinderBase.MatchNodeBehavior(Quality.iH, new ObjectSequence(new RuleNode<object>[] {
											new ActionBinderBase.IssueRequestAction(this),
											new ActionBinderBase.ResetAction(this)
									})),
									new ActionBinderBase.MatchNodeBehavior(Quality.ii, new ObjectSequence(new RuleNode<object>[] {
											new ActionBinderBase.IssueNodeRequestAction(this),
											new ActionBinderBase.CancelAction(this)
									})),
									new ActionBinderBase.ResetAction(this)
							})),
							new ActionBinderBase.IsGroupNodeFilter(new ObjectSelector(new RuleNode<object>[] {
									new PredicateSet.GsCodeFilter(ButtonAction.tb, new ObjectSequence(new RuleNode<object>[] {
											new ActionBinderBase.IssueRequestAction(this),
											new ActionBinderBase.SpawnUnitAction(this)
									})),
									new PredicateSet.GsCodeFilter(ButtonAction.ta, new ObjectSequence(new RuleNode<object>[] {
											new ActionBinderBase.IssueRequestAction(this),
											new ActionBinderBase.CastSkillAction(this),
											new ActionBinderBase.ResetAction(this)
									}))
							})),
							new ActionBinderBase.IsNodeFilter(new ObjectSelector(new RuleNode<object>[] {
									new PredicateSet.GsCodeFilter(ButtonAction.tb, new ObjectSequence(new RuleNode<object>[] {
											new ActionBinderBase.IssueNodeRequestAction(this),
											new ActionBinderBase.CancelAction(this),
											new ActionBinderBase.SetActiveNodeAction(this)
									}))
							}))
					}));
            // The five slots go to the selector in index order, 0 through 4.
            return new ObjectSelector(rules);
        }

    }

}
