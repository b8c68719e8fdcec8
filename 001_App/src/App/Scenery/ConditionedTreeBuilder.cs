/*
 * Builds a new rule tree on every CreateStream call: an ObjectSelector over two filter chains,
 * each ending in a handler nested in CommandRouterBase and bound to this router instance.
 */
namespace App.Scenery
{
    using global::App.Threading;
    using global::Core;
    using global::Behaviors;
    using global::Game2;

    public sealed class ConditionedTreeBuilder : global::Game2.CommandRouterBase
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> CreateStream()
        {
            // UnitSpawnHandler sits behind three nested filters. DtListFilter gets the one-element
            // key list {ShortcutKey.je}, and DpNotOwnerFilter and DpNameFilter both get
            // Quality.iH, so those two arguments change together.
            return new ObjectSelector(new RuleNode<object>[]
                          {
                              new global::Game2.PredicateSet.EkWrappedFilter(
                                  new CommandRouterBase.SpawnHandler(this)),
                              new global::Game2.PredicateSet.ECWrappedFilter(
                                  new global::Game2.PredicateSet.DtListFilter(
                                      new[]
                                      {
                                          ShortcutKey.je
                                      },
                                      new global::Game2.PredicateSet.DpNotOwnerFilter(
                                          Quality.iH,
                                          new global::Game2.PredicateSet.DpNameFilter(
                                              Quality.iH,
                                              new CommandRouterBase.UnitSpawnHandler(this)))))
                          });
        }
    }
}
