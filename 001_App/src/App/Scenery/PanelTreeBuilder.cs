/*
 * Builds a new tree per Evaluate call: an ObjectSelector of eight guarded branches whose
 * conditions and actions are nested in BehaviourContext. Several branches end in the same reset
 * steps: SetValueAction, SetNodeValueAction with string.Empty, sometimes SetItemValueAction with a
 * branch-specific message, then DropItemAction. Two branches pass Messages2.ui() to range
 * conditions with the breakpoints 60, 80 and 90. One uses it to pick a ShowMessageAction text, the
 * other to pick CreateHBAction's second argument. Every Messages2 value is read while the tree is
 * built.
 */
namespace App.Scenery
{
    using global::Behaviors;
    using global::Text2;
    using global::App.Threading;
    using global::Archive;
    using global::Game2;

    /// <summary>
    /// Declares no fields and passes itself to every BehaviourContext node it creates; the
    /// PredicateSet filters and NoOpHandler get no reference to it. The first two branches are
    /// single guard-action pairs: CanActCondition before NotifyAction, and TargetEqualsCondition
    /// before BroadcastEventAction.
    /// </summary>
    public sealed class PanelTreeBuilder : global::Game2.BehaviourContext
    {
        /// <summary>
        /// In the ErFilter branch, PickRandomItemAction(10f) runs before the availability check.
        /// Under IsAvailableCondition, four InRangeCondition children test Messages2.ui() against
        /// 0–60, 61–80, 81–90 and 91–100, each showing its own text (uJ, uj, uK, uk). Read as
        /// inclusive bounds, these bands meet with no gap or overlap, so 75 matches only 61–80, and
        /// a value above 100 or below 0 matches none. SetNodeValueAction with Messages2.uL()
        /// follows the range selector in the same sequence, and DropItemAction is the outer
        /// selector's unguarded second child.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> Evaluate()
        {
            // The GpWrappedFilter branch runs SetFlagTrueAction, then HasNamedItemInRangeCondition
            // with 60, 80 and 90 in ascending order. These give CreateHBAction(Messages2.uM(), …)
            // the values um, uN and un, and an unguarded last child gives it Ha. These are the
            // same breakpoints as the bands above. The HhFilter branch splits on
            // ButtonAction.TradeClick and ButtonAction.Tu. Under Tu, HasStateCondition guards the
            // reset steps and SetFlagFalseAction is the unguarded alternative. The KxFilter and
            // EsFilter branches run the full reset, with ul and uO. Both ErRnFilter inner
            // selectors put ErMemberMatchFilter(EffectTable.my, NoOpHandler) first.
            return new ObjectSelector(new RuleNode<object>[]
                          {
                              new global::Game2.PredicateSet.EiWrappedFilter(
                                  new global::Game2.BehaviourContext.CanActCondition(
                                      this,
                                      new global::Game2.BehaviourContext.NotifyAction(this))),
                              new global::Game2.PredicateSet.KtFilter2(
                                  new global::Game2.BehaviourContext.TargetEqualsCondition(
                                      this,
                                      new global::Game2.BehaviourContext.BroadcastEventAction(this))),
                              new global::Game2.PredicateSet.ErFilter(
                                  new global::Game2.BehaviourContext.HasSameRefCondition(
                                      this,
                                      new ObjectSequence(new RuleNode<object>[]
                                             {
                                                 new global::Game2.BehaviourContext.PickRandomItemAction(this, 10f),
                                                 new ObjectSelector(new RuleNode<object>[]
                                                        {
                                                            new global::Game2.BehaviourContext.IsAvailableCondition(
                                                                this,
                                                                new ObjectSequence(new RuleNode<object>[]
                                                                       {
                                                                           new ObjectSelector(new RuleNode<object>[]
                                                                                  {
                                                                                      new global::Game2.BehaviourContext.InRangeCondition(
                                                                                          this,
                                                                                          Messages2.ui(),
                                                                                          0,
                                                                                          60,
                                                                                          new global::Game2.BehaviourContext.ShowMessageAction(this, Messages2.uJ())),
                                                                                      new global::Game2.BehaviourContext.InRangeCondition(
                                                                                          this,
                                                                                          Messages2.ui(),
                                                                                          61,
                                                                                          80,
                                                                                          new global::Game2.BehaviourContext.ShowMessageAction(this, Messages2.uj())),
                                                                                      new global::Game2.BehaviourContext.InRangeCondition(
                                                                                          this,
                                                                                          Messages2.ui(),
                                                                                          81,
                                                                                          90,
                                                                                          new global::Game2.BehaviourContext.ShowMessageAction(this, Messages2.uK())),
                                                                                      new global::Game2.BehaviourContext.InRangeCondition(
                                                                                          this,
                                                                                          Messages2.ui(),
                                                                                          91,
                                                                                          100,
                                                                                          new global::Game2.BehaviourContext.ShowMessageAction(this, Messages2.uk()))
                                                                                  }),
                                                                           new global::Game2.BehaviourContext.SetNodeValueAction(
                                                                               this,
                                                                               Messages2.uL())
                                                                       })),
                                                            new global::Game2.BehaviourContext.DropItemAction(
                                                                this)
                                                        })
                                             }))),
                              new global::Game2.PredicateSet.KxFilter(
                                  new global::Game2.BehaviourContext.IsSameAsSourceCondition(
                                      this,
                                      new global::Game2.BehaviourContext.IsNotFrozenCondition(
                                          this,
                                          new ObjectSequence(new RuleNode<object>[]
                                                 {
                                                     new global::Game2.BehaviourContext.SetValueAction(this),
                                                     new global::Game2.BehaviourContext.SetNodeValueAction(
                                                         this,
                                                         string.Empty),
                                                     new global::Game2.BehaviourContext.SetItemValueAction(this, Messages2.ul()),
                                                     new global::Game2.BehaviourContext.DropItemAction(this)
                                                 })))),
                              new global::Game2.PredicateSet.GpWrappedFilter(
                                  new global::Game2.BehaviourContext.HasMatchingJobCondition(
                                      this,
                                      new ObjectSequence(new RuleNode<object>[]
                                             {
                                                 new global::Game2.BehaviourContext.SetFlagTrueAction(this),
                                                 new ObjectSelector(new RuleNode<object>[]
                                                        {
                                                            new global::Game2.BehaviourContext.HasNamedItemInRangeCondition(
                                                                this,
                                                                Messages2.ui(),
                                                                60,
                                                                new global::Game2.BehaviourContext.CreateHBAction(this, Messages2.uM(), Messages2.um())),
                                                            new global::Game2.BehaviourContext.HasNamedItemInRangeCondition(
                                                                this,
                                                                Messages2.ui(),
                                                                80,
                                                                new global::Game2.BehaviourContext.CreateHBAction(this, Messages2.uM(), Messages2.uN())),
                                                            new global::Game2.BehaviourContext.HasNamedItemInRangeCondition(
                                                                this,
                                                                Messages2.ui(),
                                                                90,
                                                                new global::Game2.BehaviourContext.CreateHBAction(this, Messages2.uM(), Messages2.un())),
                                                            new global::Game2.BehaviourContext.CreateHBAction(
                                                                this,
                                                                Messages2.uM(),
                                                                Messages2.Ha())
                                                        })
                                             }))),
                              new global::Game2.PredicateSet.HhFilter(
                                  new global::Game2.BehaviourContext.HasSameOwnerCondition(
                                      this,
                                      new ObjectSelector(new RuleNode<object>[]
                                             {
                                                 new global::Game2.PredicateSet.HhCodeFilter(
                                                     ButtonAction.TradeClick,
                                                     new global::Game2.BehaviourContext.NotifyEntityInfoAction(this)),
                                                 new global::Game2.PredicateSet.HhCodeFilter(
                                                     ButtonAction.Tu,
                                                     new ObjectSelector(new RuleNode<object>[]
                                                            {
                                                                new global::Game2.BehaviourContext.HasStateCondition(
                                                                    this,
                                                                    new ObjectSequence(
                                                                        new RuleNode<object>[]
                                                                        {
                                                                            new global::Game2.BehaviourContext.SetValueAction(
                                                                                this),
                                                                            new global::Game2.BehaviourContext.SetNodeValueAction(
                                                                                this,
                                                                                string.Empty),
                                                                            new global::Game2.BehaviourContext.DropItemAction(
                                                                                this)
                                                                        })),
                                                                new global::Game2.BehaviourContext.SetFlagFalseAction(
                                                                    this)
                                                            }))
                                             }))),
                              new global::Game2.PredicateSet.EsFilter(
                                  new global::Game2.BehaviourContext.HasMatchingClassCondition(
                                      this,
                                      new ObjectSequence(new RuleNode<object>[]
                                             {
                                                 new global::Game2.BehaviourContext.SetValueAction(this),
                                                 new global::Game2.BehaviourContext.SetNodeValueAction(this, string.Empty),
                                                 new global::Game2.BehaviourContext.SetItemValueAction(this, Messages2.uO()),
                                                 new global::Game2.BehaviourContext.DropItemAction(this)
                                             }))),
                              new global::Game2.PredicateSet.ErRnFilter(
                                  new ObjectSelector(new RuleNode<object>[]
                                         {
                                             new global::Game2.BehaviourContext.HasSameTargetRefCondition(
                                                 this,
                                                 new ObjectSelector(new RuleNode<object>[]
                                                        {
                                                            new global::Game2.PredicateSet.ErMemberMatchFilter(
                                                                EffectTable.my,
                                                                new global::Game2.PredicateSet.NoOpHandler()),
                                                            new ObjectSequence(new RuleNode<object>[]
                                                                   {
                                                                       new global::Game2.BehaviourContext.SetValueAction(this),
                                                                       new global::Game2.BehaviourContext.SetNodeValueAction(
                                                                           this,
                                                                           string.Empty),
                                                                       new global::Game2.BehaviourContext.DropItemAction(
                                                                           this)
                                                                   })
                                                        })),
                                             new global::Game2.BehaviourContext.Behaviours(
                                                 this,
                                                 new ObjectSelector(new RuleNode<object>[]
                                                        {
                                                            new global::Game2.PredicateSet.ErMemberMatchFilter(
                                                                EffectTable.my,
                                                                new global::Game2.PredicateSet.NoOpHandler()),
                                                            new global::Game2.BehaviourContext.CreateNAAction(
                                                                this,
                                                                Messages2.uo(),
                                                                Messages2.fV())
                                                        }))
                                         }))
                          });
        }
    }
}
