namespace App.Scenery
{
    using global::App.Scenes;
    using global::App.Threading;
    using global::Behaviors;
    using global::Game2;

    /// <summary>
    /// PanelHost rules: a RequestData opens a view, a StyleApplied updates or closes the item's
    /// views, item batches and tagged items the host asked for go to the top view, a view's item
    /// request is sent on with the host as context, a view's trade click updates its unit, a
    /// speed-up click sends its offer on and a close click (Tu, as the other dialogues close)
    /// closes the top view (PanelHost.Deactivate), and a chained actor event upgrades the object
    /// (a Placement unit, PanelHost.ShowPopup), links it (a Connection unit, ShowSpecialPopup) or shows
    /// the action dialog. The first matching branch handles a message.
    /// </summary>
    public sealed class DefaultRules : RuleBase2
    {
        public override RuleNode<object> BuildRules()
        {
            return new ObjectSelector(new RuleNode<object>[] {
                new RuleBase2.ViewRequestFilter(new RuleBase2.OpenViewAction(this)),
                new PredicateSet.ExFilter(new RuleBase2.StateChangeAction(this)),
                new PredicateSet.ErFilter(new RuleBase2.BatchOwnerFilter(this, new RuleBase2.TopItemsAction(this))),
                new PredicateSet.EsFilter(new RuleBase2.TaggedOwnerFilter(this, new RuleBase2.TopItemAction(this))),
                new PredicateSet.KtFilter(new ObjectSelector(new RuleNode<object>[] {
                    new PredicateSet.KtCountFilter(new RuleBase2.EmptySelectionAction(this)),
                    new RuleBase2.RequestItemsAction(this)
                })),
                new PredicateSet.GsFilter(new ObjectSelector(new RuleNode<object>[] {
                    new PredicateSet.GsCodeFilter(ButtonAction.TradeClick, new RuleBase2.ReloadItemAction(this)),
                    new PredicateSet.GsCodeFilter(ButtonAction.OnClickSpeedUp, new RuleBase2.SpeedUpAction(this)),
                    new PredicateSet.GsCodeFilter(ButtonAction.Tu, new RuleBase2.CloseViewAction(this))
                })),
                new PredicateSet.KvFilter(new ObjectSelector(new RuleNode<object>[] {
                    new RuleBase2.ActorCategoryFilter(global::Core.ShortcutKey.Placement, new RuleBase2.UpgradeAction(this)),
                    new RuleBase2.ActorCategoryFilter(global::Core.ShortcutKey.Connection, new RuleBase2.LinkAction(this)),
                    new RuleBase2.ActionDialogAction(this)
                }))
            });
        }
    }
}
