/*
 * Builds one concrete rule tree on the RuleDefinition base. BuildRules returns an ObjectSelector
 * over a fixed list of branches. Each branch opens with either a ScopeFilter on a ButtonAction or
 * a PredicateSet filter, mostly around one of the owner's message-matching filters. Inside a
 * branch, filters and actions from RuleDefinition are nested in ObjectSelector and ObjectSequence
 * lists. Every action captures this instance, so all of them share its context, source, scope and
 * items. The itemNames and itemIds arrays are filled by field initializers and feed the Nj filters
 * of the ButtonAction.tb branch.
 */
using App.Scenery;
using App.Scenes;
using App.Threading;
using Archive;
using Behaviors;
using Configuration;
using Core;
using Game2;
using Nodes;
namespace Views
{
    /// <summary>
    /// Adds no state beyond the two lookup arrays, so the base's setters still have to be called
    /// before its rules run.
    /// </summary>
    public class StandardRuleSet : App.Scenery.RuleDefinition
    {
        /// <summary>
        /// The nested rules read owner state when they run, but the NjNameListFilter arguments call
        /// GetContext() while the tree is built. SetContext must therefore come before BuildRules.
        /// Each call builds a new tree.
        /// </summary>
        public override RuleNode<object> BuildRules()
        {
            // Branches in order: Tw runs ClearUnlinkedAction. Er batch messages for the source run
            // SaveEntryAction with a key chosen by HasItemsFilter, then the PendingItemsFilter and
            // RemoveMatchesAction pair. Et group messages run UpdateTextAction or ResetAction. Eu
            // runs ResetLinksAction. ErRn item messages act by EffectTable member. tb sorts units
            // by table, type, id list, code 9181 and name lists into widget actions. Tv stores
            // targets, then links or resolves. Info sends text entries to ApplyAction and other
            // units to SaveNodeAction or AddFormAction. TradeClick, TV and Tu each map to one
            // action.
            var activation = new RuleNode<object>[]
            {
                new RuleDefinition.ScopeFilter(ButtonAction.Tw, new RuleDefinition.ClearUnlinkedAction(this, Text2.Messages2.abt())),

                new PredicateSet.ErFilter(new RuleDefinition.IdMatchFilter(this, new ObjectSequence(new RuleNode<object>[] {
                    new RuleDefinition.HasItemsFilter(this, new RuleDefinition.SaveEntryAction(this, Text2.Messages2.abU()), new RuleDefinition.SaveEntryAction(this, Text2.Messages2.abu())),
                    new RuleDefinition.PendingItemsFilter(new RuleDefinition.RemoveMatchesAction(this))
                }))),

                new PredicateSet.EtFilter(new RuleDefinition.TagMatchFilter(this, new ObjectSelector(new RuleNode<object>[] {
                    new PredicateSet.EtNbFilter(PurchaseStatus.lK, new RuleDefinition.UpdateTextAction(this)),
                    new RuleDefinition.ResetAction(this)
                }))),

                new PredicateSet.EuFilter(new ObjectSelector(new RuleNode<object>[] {
                    new PredicateSet.EuNcFilter(PurchaseStatus.lK, new RuleDefinition.ResetLinksAction(this))
                })),

                new PredicateSet.ErRnFilter(new RuleDefinition.NameMatchFilter(this, new ObjectSelector(new RuleNode<object>[] {
                    new PredicateSet.ErMemberMatchFilter(EffectTable.my, new RuleDefinition.UpdateLinkAction(this)),
                    new PredicateSet.ErMemberMatchFilter(EffectTable.mw, new RuleDefinition.UpdateLinkAction(this)),
                    new PredicateSet.ErMemberMatchFilter(EffectTable.mx, new RuleDefinition.AddNamedAction(this, Text2.Messages2.abs(), Text2.Messages2.abT()))
                }))),

                new RuleDefinition.ScopeFilter(ButtonAction.tb, new ObjectSelector(new RuleNode<object>[] {
                    new PredicateSet.NjMemberFilter(EffectTable.my, new ObjectSelector(new RuleNode<object>[] {
                        new PredicateSet.NjTypeFilter(new ObjectSequence(new RuleNode<object>[] {
                            new RuleDefinition.ResetLinksAction(this),
                            new RuleDefinition.ClearAction(this),
                            new RuleDefinition.AddGvAction(this)
                        })),
                        new ObjectSequence(new RuleNode<object>[] {
                            new RuleDefinition.SetNodeAction(this),
                            new ObjectSelector(new RuleNode<object>[] {
                                new PredicateSet.NjIdListFilter(itemIds, new ObjectSequence(new RuleNode<object>[] {
                                    new RuleDefinition.AddNodeAction(this),
                                    new RuleDefinition.ResetAction(this)
                                })),
                                new PredicateSet.NjCodeFilter(9181u, new ObjectSequence(new RuleNode<object>[] {
                                    new RuleDefinition.AddNodeAction(this),
                                    new RuleDefinition.ResetAction(this)
                                })),
                                new RuleDefinition.ResetLinksAction(this)
                            })
                        })
                    })),
                    new PredicateSet.NjMemberFilter(EffectTable.mw, new ObjectSelector(new RuleNode<object>[] {
                        new PredicateSet.NjNameListFilter(
                            ((TrackerBase)((ViewMediator<ViewNavigator>)this.GetContext()).GetName()).Context(),
                            itemNames,
                            new RuleDefinition.AddNodeNamedAction(this,
                                Text2.Messages2.ic(),
                                Text2.Messages2.iD())),
                        new PredicateSet.NjNameListFilter(
                            ((TrackerBase)((ViewMediator<ViewNavigator>)this.GetContext()).GetName()).Context(),
                            new string[] { Text2.Messages2.ut() },
                            new RuleDefinition.AddNodeNamedAction(this,
                                Text2.Messages2.uU(),
                                Text2.Messages2.uu())),
                        new PredicateSet.NjNameListFilter(
                            ((TrackerBase)((ViewMediator<ViewNavigator>)this.GetContext()).GetName()).Context(),
                            new string[] { Text2.Messages2.abV() },
                            new RuleDefinition.AddNodeNamedAction(this,
                                Text2.Messages2.abv(),
                                Text2.Messages2.abW())),
                        new PredicateSet.NjNameListFilter(
                            ((TrackerBase)((ViewMediator<ViewNavigator>)this.GetContext()).GetName()).Context(),
                            new string[] { Text2.Messages2.uV() },
                            new RuleDefinition.AddNodeNamedAction(this,
                                Text2.Messages2.uv(),
                                Text2.Messages2.uW())),
                        new RuleDefinition.AddNodeNamedAction(this,
                            Text2.Messages2.abw(),
                            Text2.Messages2.fV())
                    }))
                })),

                new RuleDefinition.ScopeFilter(ButtonAction.Tv, new ObjectSequence(new RuleNode<object>[] {
                    new RuleDefinition.SetTargetsAction(this),
                    new ObjectSelector(new RuleNode<object>[] {
                        new RuleDefinition.LinkedFilter(this, new RuleDefinition.LinkAction(this)),
                        new RuleDefinition.ValidFilter(this, new RuleDefinition.ResolveAction(this)),
                        new RuleDefinition.LinkAction(this)
                    })
                })),

                new RuleDefinition.ScopeFilter(ButtonAction.Info, new ObjectSelector(new RuleNode<object>[] {
                    new RuleDefinition.AttributeTypeFilter(
                        new ObjectSelector(new RuleNode<object>[] { new RuleDefinition.ApplyAction(this) }),
                        new ObjectSelector(new RuleNode<object>[] {
                            new RuleDefinition.ItemRefFilter(EffectTable.mW, new ObjectSelector(new RuleNode<object>[] {
                                new RuleDefinition.NestedItemsFilter(new RuleDefinition.SaveNodeAction(this, Text2.Messages2.abX())),
                                new RuleDefinition.CounterFilter(5622u, new RuleDefinition.SaveNodeAction(this, Text2.Messages2.abx())),
                                new RuleDefinition.CounterFilter(8155u, new RuleDefinition.SaveNodeAction(this, Text2.Messages2.abY()))
                            })),
                            new RuleDefinition.StatusFilter(ShortcutKey.jN, new RuleDefinition.SaveNodeAction(this, Text2.Messages2.aby())),
                            new RuleDefinition.ItemTypeFilter(new RuleDefinition.SaveNodeAction(this, Text2.Messages2.abZ())),
                            new RuleDefinition.EmptyTextFilter(Text2.Messages2.abz(), new RuleDefinition.SaveNodeAction(this, Text2.Messages2.aCA())),
                            new RuleDefinition.EmptyTextFilter(Text2.Messages2.aCa(), new RuleDefinition.SaveNodeAction(this, Text2.Messages2.aCB())),
                            new RuleDefinition.EmptyTextFilter(Text2.Messages2.aCb(), new RuleDefinition.SaveNodeAction(this, Text2.Messages2.aCC())),
                            new RuleDefinition.CounterFilter(5310u, new RuleDefinition.AddFormAction(this)),
                            new RuleDefinition.CounterFilter(8052u, new RuleDefinition.AddFormAction(this)),
                            new RuleDefinition.ChildCounterFilter(9181u, new RuleDefinition.SaveNodeAction(this, Text2.Messages2.aCc())),
                            new RuleDefinition.LinkTypeFilter(new RuleDefinition.SaveNodeAction(this, Text2.Messages2.aCD()))
                        }))
                })),
                new RuleDefinition.ScopeFilter(ButtonAction.TradeClick, new RuleDefinition.CreateNodeAction(this)),
                new RuleDefinition.ScopeFilter(ButtonAction.TV, new RuleDefinition.ResetAction(this)),
                new RuleDefinition.ScopeFilter(ButtonAction.Tu, new RuleDefinition.ResetLinksAction(this))
            };
            // The Tv branch's SetTargetsAction and LinkAction fill the scope, items and stored
            // link list that the Er branch's HasItemsFilter and SaveEntryAction read. An Er
            // message therefore relies on an earlier Tv event having run on the same instance.
            return new ObjectSelector(activation);
        }
        /// <summary>
        /// Name list for the first NjNameListFilter of the EffectTable.mw branch, which wraps an
        /// AddNodeNamedAction with its own pair of message keys. As a field initializer, it is set
        /// before any constructor body runs, so BuildRules can use it.
        /// </summary>
        private readonly string[] itemNames = new[]
            {
                Text2.Messages2.aCd(), Text2.Messages2.aCE(), Text2.Messages2.aCe(), Text2.Messages2.aCF(), Text2.Messages2.aCf(), Text2.Messages2.aCG(),
                Text2.Messages2.aCg(), Text2.Messages2.aCH(), Text2.Messages2.aCh(), Text2.Messages2.aCI(), Text2.Messages2.aCi(), Text2.Messages2.aCJ(),
                Text2.Messages2.aCj(), Text2.Messages2.aCK(), Text2.Messages2.aCk(), Text2.Messages2.aCL(), Text2.Messages2.aCl(), Text2.Messages2.aCM(),
                Text2.Messages2.aCm(), Text2.Messages2.aCN(), Text2.Messages2.aCn(), Text2.Messages2.aCO(), Text2.Messages2.aCo(), Text2.Messages2.aCP()
            };

        /// <summary>
        /// Codes given to NjIdListFilter in the EffectTable.my branch. That filter and the
        /// NjCodeFilter for 9181 lead to the same AddNodeAction and ResetAction sequence.
        /// </summary>
        private readonly uint[] itemIds = new uint[]{
         8283u, 8286u, 8287u,

         8298u, 8299u, 8300u,
         8301u, 8302u,

         8440u, 8441u, 8442u,
         8443u, 8444u, 8445u,
         8446u, 8447u,

         8645u, 8646u, 8647u,
         8648u,

         8792u, 8793u, 8794u,
         8795u, 8796u
         };
    }
}
