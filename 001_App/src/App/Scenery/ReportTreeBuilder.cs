/*
 * Builds a new tree per BuildChildren call with three guarded branches whose actions are nested in
 * TargetNodeBase. The first two branches differ only in their filter and opening action,
 * RebalancePopulationAction or PickRandomEntryAction. After that, both run an identical selector:
 * RandomizeValueAction(10f, 20f) behind DsListFilter, then an unguarded RandomizeValueAction(20f,
 * 40f). The third branch wraps another RebalancePopulationAction in ContainsTypeCondition, the one
 * node here built without this.
 */
namespace App.Scenery
{
    using global::Behaviors;
    using global::Configuration;
    using global::App.Views;
    using global::Nodes;
    using global::App.Threading;
    using global::Game2;

    /// <summary>
    /// Declares no fields; the Context and Store given to each DsListFilter come from GetSubject
    /// when the tree is built.
    /// </summary>
    public sealed class ReportTreeBuilder : global::Game2.TargetNodeBase
    {
        /// <summary>
        /// GetSubject() must return a ViewMediator&lt;ViewController&gt; whose GetName() result is
        /// a TrackerBase. These are direct casts, so any other type throws InvalidCastException
        /// while the tree is being built, not while a message is handled. The chain runs four times
        /// per call, twice for each DsListFilter, and is read once per build.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> BuildChildren()
        {
            // The two DsListFilter id arrays hold the same five values in the same order, and the
            // two randomize ranges meet at 20. Change both branches together so that the same ids
            // keep getting the same range.
            return new ObjectSelector(new RuleNode<object>[]
                          {
                              new global::Game2.PredicateSet.JrFilter(
                                  new ObjectSequence(new RuleNode<object>[]
                                         {
                                             new global::Game2.TargetNodeBase.RebalancePopulationAction(this),
                                             new ObjectSelector(new RuleNode<object>[]
                                                    {
                                                        new global::Game2.PredicateSet.DsListFilter(
                                                            ((TrackerBase)((ViewMediator<ViewController>)GetSubject()).GetName()).Context(),
                                                            ((TrackerBase)((ViewMediator<ViewController>)GetSubject()).GetName()).Store(),
                                                            new[]
                                                            {
                                                                8110u,
                                                                8096u,
                                                                8429u,
                                                                8649u,
                                                                8800u
                                                            },
                                                            new global::Game2.TargetNodeBase.RandomizeValueAction(this, 10f, 20f)),
                                                        new global::Game2.TargetNodeBase.RandomizeValueAction(
                                                            this,
                                                            20f,
                                                            40f)
                                                    })
                                         })),
                              new global::Game2.PredicateSet.KuItemFilter(
                                  new ObjectSequence(new RuleNode<object>[]
                                         {
                                             new global::Game2.TargetNodeBase.PickRandomEntryAction(this),
                                             new ObjectSelector(new RuleNode<object>[]
                                                    {
                                                        new global::Game2.PredicateSet.DsListFilter(
                                                            ((TrackerBase)((ViewMediator<ViewController>)GetSubject()).GetName()).Context(),
                                                            ((TrackerBase)((ViewMediator<ViewController>)GetSubject()).GetName()).Store(),
                                                            new[]
                                                            {
                                                                8110u,
                                                                8096u,
                                                                8429u,
                                                                8649u,
                                                                8800u
                                                            },
                                                            new global::Game2.TargetNodeBase.RandomizeValueAction(this, 10f, 20f)),
                                                        new global::Game2.TargetNodeBase.RandomizeValueAction(
                                                            this,
                                                            20f,
                                                            40f)
                                                    })
                                         })),
                              new global::Game2.PredicateSet.EiWrappedFilter(
                                  new global::Game2.TargetNodeBase.ContainsTypeCondition(
                                      new global::Game2.TargetNodeBase.RebalancePopulationAction(this)))
                          });
        }
    }
}
