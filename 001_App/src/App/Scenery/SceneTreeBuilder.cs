/*
 * Builds, per CreateStream call, an ObjectSelector of five filter-handler pairs, each handler
 * bound to this router.
 */
namespace App.Scenery
{
    using global::App.Threading;
    using global::Behaviors;
    using global::Game2;

    public class SceneTreeBuilder : global::Game2.EventRouterBase
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> CreateStream()
        {
            // StartGameFilter guards ResetHandler and ResetFilter guards UnitAddHandler.
            // EndTurnHandler sits behind two nested filters, EiWrappedFilter and then
            // NeAttributeFilter.
            return new ObjectSelector(new RuleNode<object>[]
                          {
                              new StartGameFilter(
                                  new ResetHandler(this)),
                              new ResetFilter(
                                  new UnitAddHandler(this)),
                              new MoveFilter(
                                  new MoveHandler(this)),
                              new SwapFilter(
                                  new SwapHandler(this)),
                              new global::Game2.PredicateSet.EiWrappedFilter(
                                  new global::Game2.PredicateSet.NeAttributeFilter(
                                      new EndTurnHandler(this)))
                          });
        }
    }
}
