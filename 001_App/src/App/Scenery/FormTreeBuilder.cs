/*
 * Builds a new tree per BuildChildren call that sends different Messages2 texts depending on which
 * outer filter admits a message and which Quality value matches inside it. An ObjectSelector holds
 * four guarded branches. Three of them end in inner selectors keyed on Quality.ii, iI, iH or ij,
 * and two of those inner selectors end with an unguarded child after their keyed children. All
 * actions and conditions are nested in ActionNodeBase, and all Messages2 values are read when the
 * tree is built, not when a message is handled.
 */
namespace App.Scenery
{
    using global::App.Threading;
    using global::Core;
    using global::Text2;
    using global::Behaviors;
    using global::Game2;

    /// <summary>
    /// Declares no fields of its own and passes itself to every ActionNodeBase node it creates; the
    /// PredicateSet filters get no reference to it.
    /// </summary>
    public sealed class FormTreeBuilder : global::Game2.ActionNodeBase
    {
        /// <summary>
        /// The JrFilter branch first runs SendNamedMessageAction with string.Empty. It then runs
        /// one inner selector: Quality.ii is paired with Messages2.ue(), Quality.iI with
        /// Messages2.uF(), and a third, unguarded SendDataMessageAction carries Messages2.uf().
        /// Reordering these children changes which pairing is considered first.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> BuildChildren()
        {
            // The ECWrappedFilter branch reuses the same ii→ue and iI→uF pairings through
            // DpNameFilter, each preceded by SendStatusMessageAction, so the two branches share
            // these pairs. Its Quality.ij case has no counterpart elsewhere and runs four steps:
            // ConditionalSendAction with Messages2.uI(), the status message, SendSignalAction,
            // then ApplyValueAction. In the GpWrappedFilter branch, Quality.iH is tested before
            // ii. Under ii, a NameNotEmptyCondition-guarded Messages2.ug() precedes an unguarded
            // Messages2.uH(), and Messages2.uh() is the last unguarded child. The EjFilter branch
            // sends Messages2.iB() behind FlagMatchCondition.
            return new ObjectSelector(new RuleNode<object>[]
                          {
                              new global::Game2.PredicateSet.JrFilter(
                                  new ObjectSequence(new RuleNode<object>[]
                                         {
                                             new global::Game2.ActionNodeBase.SendNamedMessageAction(
                                                 this,
                                                 string.Empty),
                                             new ObjectSelector(new RuleNode<object>[]
                                                    {
                                                        new global::Game2.ActionNodeBase.ValueMatchCondition(
                                                            this,
                                                            Quality.ii,
                                                            new global::Game2.ActionNodeBase.SendDataMessageAction(this, Messages2.ue())),
                                                        new global::Game2.ActionNodeBase.ValueMatchCondition(
                                                            this,
                                                            Quality.iI,
                                                            new global::Game2.ActionNodeBase.SendDataMessageAction(this, Messages2.uF())),
                                                        new global::Game2.ActionNodeBase.SendDataMessageAction(this, Messages2.uf())
                                                    })
                                         })),
                              new global::Game2.PredicateSet.GpWrappedFilter(
                                  new global::Game2.ActionNodeBase.TypeMatchCondition(
                                      this,
                                      new ObjectSelector(new RuleNode<object>[]
                                             {
                                                 new global::Game2.ActionNodeBase.ValueMatchCondition(
                                                     this,
                                                     Quality.iH,
                                                     new global::Game2.ActionNodeBase.SendTextMessageAction(this, Messages2.uG())),
                                                 new global::Game2.ActionNodeBase.ValueMatchCondition(
                                                     this,
                                                     Quality.ii,
                                                     new ObjectSelector(new RuleNode<object>[]
                                                            {
                                                                new global::Game2.ActionNodeBase.NameNotEmptyCondition(
                                                                    this,
                                                                    new global::Game2.ActionNodeBase.SendTextMessageAction(this, Messages2.ug())),
                                                                new global::Game2.ActionNodeBase.SendTextMessageAction(this, Messages2.uH())
                                                            })),
                                                 new global::Game2.ActionNodeBase.SendTextMessageAction(this, Messages2.uh())
                                             }))),
                              new global::Game2.PredicateSet.ECWrappedFilter(
                                  new global::Game2.ActionNodeBase.KindMatchCondition(
                                      this,
                                      new ObjectSelector(new RuleNode<object>[]
                                             {
                                                 new global::Game2.PredicateSet.DpNameFilter(
                                                     Quality.ii,
                                                     new ObjectSequence(new RuleNode<object>[]
                                                            {
                                                                new global::Game2.ActionNodeBase.SendStatusMessageAction(
                                                                    this),
                                                                new global::Game2.ActionNodeBase.SendDataMessageAction(this, Messages2.ue())
                                                            })),
                                                 new global::Game2.PredicateSet.DpNameFilter(
                                                     Quality.iI,
                                                     new ObjectSequence(new RuleNode<object>[]
                                                            {
                                                                new global::Game2.ActionNodeBase.SendStatusMessageAction(
                                                                    this),
                                                                new global::Game2.ActionNodeBase.SendDataMessageAction(this, Messages2.uF())
                                                            })),
                                                 new global::Game2.PredicateSet.DpNameFilter(
                                                     Quality.ij,
                                                     new ObjectSequence(new RuleNode<object>[]
                                                            {
                                                                new global::Game2.ActionNodeBase.ConditionalSendAction(this, Messages2.uI()),
                                                                new global::Game2.ActionNodeBase.SendStatusMessageAction(this),
                                                                new global::Game2.ActionNodeBase.SendSignalAction(this),
                                                                new global::Game2.ActionNodeBase.ApplyValueAction(this)
                                                            }))
                                             }))),
                              new global::Game2.PredicateSet.EjFilter(
                                  new global::Game2.ActionNodeBase.FlagMatchCondition(
                                      this,
                                      new global::Game2.ActionNodeBase.SendCustomDataAction(this, Messages2.iB())))
                          });
        }
    }
}
