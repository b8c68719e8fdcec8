/*
 * Builds a new ObjectSelector on each BuildTree call, with four branches that pair PredicateSet
 * filters with the guards and actions nested in RuleBase. Every RuleBase node gets this builder
 * and reads the purchase session through GetOwner only when it runs. SetOwner may therefore follow
 * BuildTree, but it must come before any message reaches the tree. The branches cover data events
 * (CountFilter, then CreateItemAction), item batches whose context is the session (OwnerFilter,
 * then three ErMemberFilter cases), payloads whose value is the session (TypeFilter), and a last
 * branch ending in ClearAction.
 */
namespace App.Scenery
{
    using global::Text2;

    /// <summary>
    /// Declares no fields; the only state its nodes reach is the session slot inherited from
    /// RuleBase.
    /// </summary>
    public class FilterTreeBuilder : global::Features.RuleBase
    {
        /// <summary>
        /// No node is cached, so two calls give two independent trees tied to the same builder and
        /// session. Messages2 strings are read while the tree is built, not when a message arrives.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override global::App.Threading.RuleNode<object> BuildTree()
        {
            // In the item-batch branch, the three ErMemberFilter cases key on EffectTable.my, mw
            // and mW. Each case runs ToggleAction(true) on the batch's first unit region and then
            // sends a SceneRequest through AddChildAction, AddChildAltAction or AddNamedAction.
            // AddChildAltAction and AddNamedAction share Messages2.uq() as their second string. In
            // the payload branch, ToggleOwnerAction(false) runs first. Then, under
            // ButtonAction.TradeClick, the inner selector's only child checks HolderFilter against
            // EffectTable.my before AssignItemAction sends a QueryRequest.
            return new global::Behaviors.ObjectSelector(
                new global::App.Threading.RuleNode<object>[]
                {
                    new global::Game2.PredicateSet.KwFilter(
                        new global::Features.RuleBase.CountFilter(
                            this,
                            new global::Features.RuleBase.CreateItemAction(this))),
                    new global::Game2.PredicateSet.ErFilter(
                        new global::Features.RuleBase.OwnerFilter(
                            this,
                            new global::Behaviors.ObjectSelector(
                                new global::App.Threading.RuleNode<object>[]
                                {
                                    new global::Game2.PredicateSet.ErMemberFilter(
                                        global::Archive.EffectTable.my,
                                        new global::Behaviors.ObjectSequence(
                                            new global::App.Threading.RuleNode<object>[]
                                            {
                                                new global::Features.RuleBase.ToggleAction(
                                                    this,
                                                    true),
                                                new global::Features.RuleBase.AddChildAction(
                                                    this,
                                                    Messages2.uP(),
                                                    Messages2.up())
                                            })),
                                    new global::Game2.PredicateSet.ErMemberFilter(
                                        global::Archive.EffectTable.mw,
                                        new global::Behaviors.ObjectSequence(
                                            new global::App.Threading.RuleNode<object>[]
                                            {
                                                new global::Features.RuleBase.ToggleAction(
                                                    this,
                                                    true),
                                                new global::Features.RuleBase.AddChildAltAction(
                                                    this,
                                                    Messages2.uQ(),
                                                    Messages2.uq())
                                            })),
                                    new global::Game2.PredicateSet.ErMemberFilter(
                                        global::Archive.EffectTable.mW,
                                        new global::Behaviors.ObjectSequence(
                                            new global::App.Threading.RuleNode<object>[]
                                            {
                                                new global::Features.RuleBase.ToggleAction(
                                                    this,
                                                    true),
                                                new global::Features.RuleBase.AddNamedAction(
                                                    this,
                                                    Messages2.uR(),
                                                    Messages2.uq())
                                            }))
                                }))),
                    new global::Game2.PredicateSet.HhFilter(
                        new global::Features.RuleBase.TypeFilter(
                            this,
                            new global::Behaviors.ObjectSequence(
                                new global::App.Threading.RuleNode<object>[]
                                {
                                    new global::Features.RuleBase.ToggleOwnerAction(
                                        this,
                                        false),
                                    new global::Game2.PredicateSet.HhCodeFilter(
                                        global::Game2.ButtonAction.TradeClick,
                                        new global::Behaviors.ObjectSelector(
                                            new global::App.Threading.RuleNode<object>[]
                                            {
                                                new global::Features.RuleBase.HolderFilter(
                                                    global::Archive.EffectTable.my,
                                                    new global::Features.RuleBase.AssignItemAction(this))
                                            }))
                                }))),
                    new global::Game2.PredicateSet.EiItemFilter(
                        new global::Game2.PredicateSet.NkTypeFilter(
                            new global::Features.RuleBase.ClearAction(this)))
                });
        }
    }
}
