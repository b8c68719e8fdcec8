/*
 * Defines the step behaviours. WanderSequence wires ActorNodeBase's nested guards and actions
 * under a ConditionalNode, and each other top-level class overrides BuildRoot to return a tree of
 * BehaviourNode parts with itself as owner. Most of these trees are an ObjectSequence whose
 * leading steps, such as the construction overlay, PlaceTileSequence, cell scaling and the
 * delivery queue, run first, followed by an ObjectSelector whose children are tried in order. The
 * selectors differ in which popups, building and action type filters, tile names and ButtonAction
 * lists they use. InteractionNodeSet adds OwnerSyncAction, which shows or hides slot children on
 * the target's display from market offer tracks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Views
{
    public class WanderSequence : global::App.Scenery.ActorNodeBase
    {
        /// <summary>
        /// ConditionalNode reads the context's GetTag() on each run. whenTrue is the steps
        /// selector. whenFalse is an HhFilter that, for the In() name, runs ScriptGsHandler and
        /// then sets visibility true with FlagSetNode. The first branch of the steps selector
        /// mirrors it for the IO() name, running ScriptHandler and then FlagSetNode(false).
        /// </summary>
        public override global::App.Threading.RuleNode<object> BuildNodes()
        {
            // In the second branch, while GetName() is null and the first tracked MapItem fits the
            // root, GatherItemNode sends a PauseEvent request for the first QuantifiedNode. In the
            // third, while GetName() is null and ExNmFilter admits mode iR, ClearTargetNode passes
            // the applied element to Context2. In the last, a ComponentMessage carrying a
            // UnitRefHolder runs DropItemNode, which sends a ResumeEvent only when GetName() is
            // non-null. For example, with GetName() null and no tracked MapItems,
            // InventoryCheckNode fails and the selector moves on to the ExAltFilter branch.
            global::Behaviors.ObjectSelector steps = new global::Behaviors.ObjectSelector(
                new global::Game2.PredicateSet.HhFilter(new global::Game2.PredicateSet.HhNameFilter(Text2.Messages2.IO(), new global::Behaviors.ObjectSequence(new global::Game2.PredicateSet.ScriptHandler(this), new global::App.Scenery.ActorNodeBase.FlagSetNode(this, false)))),
                new global::Game2.PredicateSet.EvFilter(new global::App.Scenery.ActorNodeBase.InverterNode(this, new global::App.Scenery.ActorNodeBase.InventoryCheckNode(this, new global::App.Scenery.ActorNodeBase.GatherItemNode(this)))),
                new global::Game2.PredicateSet.ExAltFilter(new global::App.Scenery.ActorNodeBase.InverterNode(this, new global::Game2.PredicateSet.ExNmFilter(global::Core.Mode.iR, new global::App.Scenery.ActorNodeBase.ClearTargetNode(this)))),
                new global::App.Scenery.ActorNodeBase.UnitRefGuard(new global::App.Scenery.ActorNodeBase.DropItemNode(this)));
            // steps is passed as whenTrue and the In() branch as whenFalse, so swapping these two
            // arguments would flip which branch GetTag() selects.
            return new global::App.Scenery.ActorNodeBase.ConditionalNode(this, steps, new global::Game2.PredicateSet.HhFilter(new global::Game2.PredicateSet.HhNameFilter(Text2.Messages2.In(), new global::Behaviors.ObjectSequence(new global::Game2.PredicateSet.ScriptGsHandler(this), new global::App.Scenery.ActorNodeBase.FlagSetNode(this, true)))));
        }

        public WanderSequence() {}
    }


    public class GreetNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // After the overlay with abc and PlaceTileSequence, only iP buildings with TK actions
            // go further. The positioned message abJ with ClientConfig(0, 4, 0) and UpBack is
            // shown first. FaceTargetAction then requests component id 4125 and, from its
            // callback, a placement at the target.
            return new global::Behaviors.ObjectSequence(new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(this,
                    global::Core.ErrorCode.iP,
                    new global::TutorialSteps.BehaviourNode.ActionTypeFilter(global::Game2.SlotKind.TK,
                        new global::Behaviors.ObjectSequence(new global::TutorialSteps.BehaviourNode.ShowPositionedMessageAction(this, Text2.Messages2.abJ(), new global::Common2.ClientConfig(0f, 4f, 0f), global::App.Views.DirectionOffsets.UpBack),
                            new global::App.Scenery.FaceTargetAction(4125u, this)))));
        }
    }


    public class InteractionNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // The selector tries KindCheckCondition first, so a MarketOfferList message is handled
            // by OwnerSyncAction with six slots. Other messages fall through to the iP and TK
            // filters, which lead to TargetSelectAction with abp.
            return new global::Behaviors.ObjectSequence(new global::App.Threading.RuleNode<object>[]
            {
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::Behaviors.ObjectSelector(new global::App.Threading.RuleNode<object>[]
                {
                    new InteractionNodeSet.KindCheckCondition(new InteractionNodeSet.OwnerSyncAction(this, 6u)),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(global::Game2.SlotKind.TK,
                            new InteractionNodeSet.TargetSelectAction(this, Text2.Messages2.abp())))
                })
            });
        }

        /// <summary>
        /// Admits only MarketOfferList messages, and a null message fails the is test.
        /// OwnerSyncAction depends on this because it reads Offers through an as cast.
        /// </summary>
        public class KindCheckCondition : global::Behaviors.ObjectGuard
        {
            public KindCheckCondition(global::App.Threading.RuleNode<object> child)
                : base(message => message is global::TutorialSteps.MarketOfferList, child)
            {
            }
        }

        /// <summary>
        /// Refreshes the target's slot objects from the offer tracks. If Context().Contains(target)
        /// returns true, the refresh happens at once. Otherwise onChanged is registered with
        /// Context().Watch and the refresh happens when it is called.
        /// </summary>
        public class OwnerSyncAction : global::Behaviors.ObjectActionRule
        {
            public OwnerSyncAction(global::TutorialSteps.BehaviourNode owner, uint slotCount)
                : base(message =>
                {
                    // refresh resolves the target's display on every call rather than once, so a
                    // deferred call works on the display present at that time. A Fetch result that
                    // is null or not a TileObjectDisplayObjectBase makes it return early.
                    System.Action<IList<global::Game2.Track>> refresh = delegate (System.Collections.Generic.IList<global::Game2.Track> tracks)
                    {
                        global::LifeViewMonoBehaviour.TileObjectDisplayObjectBase display = owner.GetScope().Context().Fetch(owner.GetTarget()) as global::LifeViewMonoBehaviour.TileObjectDisplayObjectBase;

                        // Returning here skips every SetActive call, so the display's children
                        // keep whatever state they had.
                        if (null == display)
                        {
                            return;
                        }

                        foreach (UnityEngine.Transform child in display.FindChildrenByTag(Text2.Messages2.aeF()))
                        {
                            // Every child tagged aeF follows slotCount alone: with the 6 used here
                            // they are always switched on, and with 0 they would be switched off
                            // while the loop below does nothing.
                            child.gameObject.SetActive(0u < slotCount);
                        }

                        // index stays below slotCount, so with 6 the loop visits indexes 0 to 5
                        // whatever the number of tracks.
                        for (int index = 0; index < slotCount; index++)
                        {
                            // Slot tags are 1-based: index 0 formats aef with 1, and index 5
                            // formats it with 6.
                            int number = index + 1;

                            // Slots without a matching track are hidden. With slotCount 6 and four
                            // offers, slots 1 to 4 follow their tracks and slots 5 and 6 are
                            // switched off.
                            if (index >= tracks.Count)
                            {
                                foreach (UnityEngine.Transform slot in display.FindChildrenByTag(string.Format(Text2.Messages2.aef(), number)))
                                {
                                    slot.gameObject.SetActive(false);
                                }
                                // continue skips the track lookup, so tracks[index] is never read
                                // past the end of the list.
                                continue;
                            }

                            global::Game2.Track track = tracks[index];
                            // Each track is evaluated at the scope's GetTotalBytes() value, which
                            // is read again for every slot. Only an EffectTable.my result shows
                            // the slot. If the first track gives my and the second gives mw, slot
                            // 1 is shown and slot 2 is hidden.
                            global::Archive.EffectTable effect = track.EvaluateAt(((global::Configuration.TrackerBase)owner.GetScope()).Context().GetTotalBytes());
                            bool active = global::Archive.EffectTable.my == effect;

                            foreach (UnityEngine.Transform slot in display.FindChildrenByTag(string.Format(Text2.Messages2.aef(), number)))
                            {
                                // Every child found for the formatted tag gets the same active
                                // flag.
                                slot.gameObject.SetActive(active);
                            }
                        }
                    };

                    // Offers is read once here and captured by refresh calls made now or later, so
                    // a deferred refresh shows this message's offers even if a newer message
                    // arrived. The as cast relies on KindCheckCondition having admitted a
                    // MarketOfferList.
                    IList<global::Game2.Track> offers = (message as global::TutorialSteps.MarketOfferList).Offers;
                    // onChanged is declared as null first so the delegate body can pass itself to
                    // Context().ClearWatchers.
                    System.Action<global::Handlers.QuantifiedNode, global::Game2.ButterflyBody> onChanged = null;

                    onChanged = delegate (global::Handlers.QuantifiedNode node, global::Game2.ButterflyBody body)
                    {
                        // The handler hands itself to Context().ClearWatchers before refreshing
                        // with the captured offers.
                        owner.GetScope().Context().ClearWatchers(node, onChanged);
                        refresh(offers);
                    };

                    // onChanged is created on both paths but passed to Watch only when Contains
                    // returns false; the early return keeps the immediate path from also
                    // registering it.
                    if (owner.GetScope().Context().Contains((global::Handlers.QuantifiedNode)owner.GetTarget()))
                    {
                        refresh(offers);
                        return;
                    }

                    // The target is cast to QuantifiedNode as in the Contains call; the delegate
                    // instance given to Watch is the same one it later passes to ClearWatchers.
                    owner.GetScope().Context().Watch((global::Handlers.QuantifiedNode)owner.GetTarget(), onChanged);
                })
            {
            }
        }

        /// <summary>
        /// label goes to the base constructor. The action dispatches a new PlaceholderController
        /// through GetView() cast to Dispatcher and does not read the message.
        /// </summary>
        public class TargetSelectAction : global::Behaviors.ObjectActionRule
        {
            public TargetSelectAction(global::TutorialSteps.BehaviourNode owner, string label)
                : base(message => ((global::Logging.Dispatcher)owner.GetView()).A((global::App.Threading.IMessage)new global::App.Scenes.PlaceholderController()), label)
            {
            }
        }
    }


    public class ObserveNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // After PlaceTileSequence the popup is tried first; for TK actions RequestHandler gets
            // abR and fV, the same fV string DanceAction passes last to its widget.
            return new global::Behaviors.ObjectSequence(new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::Behaviors.ObjectSelector(new global::App.Threading.RuleNode<object>[]
                {
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.ActionTypeFilter(global::Game2.SlotKind.TK,
                        new global::Game2.PredicateSet.RequestHandler(this, Text2.Messages2.abR(), Text2.Messages2.fV()))
                }));
        }
    }


    public class HarvestNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // Passed only to MainSequenceBehaviour. The same three values in the same order appear
            // in GatherFoodNodeSet, ShortNodeSet and SocialNodeSet. The SendTileDataAction in the
            // selector takes UV, abq, an empty third string and abr.
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ
            };

            // The listed behaviours run in order while each succeeds, then one selector group tries
            // the main sequence, popup, tile data and tile selection.
            return new global::Behaviors.ObjectSequence(new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::Behaviors.ObjectSelector(new global::App.Threading.RuleNode<object>[]
                {
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(global::Game2.SlotKind.TK,
                            new global::TutorialSteps.BehaviourNode.SendTileDataAction(this,
                                Text2.Messages2.UV(),
                                Text2.Messages2.abq(),
                                string.Empty,
                                Text2.Messages2.abr()))),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abh())
                }));
        }
    }


    public class GatherFoodNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ
            };

            // Same tree as HarvestNodeSet except that the last string of SendTileDataAction is abS
            // instead of abr; string.Empty still fills the third argument.
            return new global::Behaviors.ObjectSequence(new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::Behaviors.ObjectSelector(new global::App.Threading.RuleNode<object>[]
                {
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(global::Game2.SlotKind.TK,
                            new global::TutorialSteps.BehaviourNode.SendTileDataAction(this,
                                Text2.Messages2.UV(),
                                Text2.Messages2.abq(),
                                string.Empty,
                                Text2.Messages2.abS()))),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abh())
                }));
        }
    }


    public class RetreatNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // Adds Tz to the common three. RetreatNodeSet, ChaseNodeSet, PatrolNodeSet,
            // CombatNodeSet, ExtendedNodeSet and GuardNodeSet all use this list in this order.
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ,
                global::Game2.ButtonAction.Tz
            };

            // am runs before the overlay and PlaceTileSequence. The selector tries, in order, the
            // popup, selection of tile abo, the resource requirement check, the gated behaviour,
            // the main sequence, production popup info with abN and abP, and simple popup info
            // with abN. StateCheckBehaviour comes last and is reached only when every earlier
            // child fails.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.am(this),
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abo()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.PopupInfoProductionBehaviour(
                        Text2.Messages2.abN(),
                        this,
                        Text2.Messages2.abP()
                    ),
                    new global::TutorialSteps.BehaviourNode.PopupInfoSimpleBehaviour(
                        Text2.Messages2.abN(),
                        this
                    ),
                    new global::TutorialSteps.BehaviourNode.StateCheckBehaviour(this)
                )
            );
        }
    }


    public class ChaseNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ,
                global::Game2.ButtonAction.Tz
            };

            // Same as RetreatNodeSet except that PlaceTileSequenceExtended replaces
            // PlaceTileSequence and PopupInfoBehaviour replaces PopupInfoProductionBehaviour, with
            // the same abN and abP strings.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.am(this),
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequenceExtended(this),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abo()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.PopupInfoBehaviour(
                        Text2.Messages2.abN(),
                        this,
                        Text2.Messages2.abP()
                    ),
                    new global::TutorialSteps.BehaviourNode.PopupInfoSimpleBehaviour(
                        Text2.Messages2.abN(),
                        this
                    ),
                    new global::TutorialSteps.BehaviourNode.StateCheckBehaviour(this)
                )
            );
        }
    }


    public class DefaultNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // DeliveryQueueBehaviour with abD follows tile placement, and there is no cell
            // scaling. The main sequence gets only TY and Tz, while iP buildings with TK actions
            // send the Tz game event directly through SendGameEventAction. KuFilter with
            // OpenPanelAction is the last choice.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(
                        this,
                        new global::Game2.ButtonAction[]
                        {
                            global::Game2.ButtonAction.TY,
                            global::Game2.ButtonAction.Tz
                        }
                    ),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                        this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                            global::Game2.SlotKind.TK,
                            new global::TutorialSteps.BehaviourNode.SendGameEventAction(this, global::Game2.ButtonAction.Tz)
                        )
                    ),
                    new global::Game2.PredicateSet.KuFilter(new global::TutorialSteps.BehaviourNode.OpenPanelAction(this))
                )
            );
        }
    }


    public class PatrolNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ,
                global::Game2.ButtonAction.Tz
            };

            // Adds cell scaling and the delivery queue to the prelude. Unlike RetreatNodeSet, the
            // TK notification of tile abL and the selection of tile abl come before the
            // requirement check, gated behaviour and main sequence, so they get the first chance
            // after the popup.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                        this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                            global::Game2.SlotKind.TK,
                            new global::TutorialSteps.BehaviourNode.NotifyNamedTileAction(
                                this,
                                Text2.Messages2.UV(),
                                Text2.Messages2.abL()
                            )
                        )
                    ),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abl()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions)
                )
            );
        }
    }


    public class ShortNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ
            };

            // Same prelude as PatrolNodeSet. The selector keeps the popup, the TK notification
            // with abK, tile selection with abk and a three-action main sequence, and has no
            // requirement check or gated behaviour.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                        this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                            global::Game2.SlotKind.TK,
                            new global::TutorialSteps.BehaviourNode.NotifyNamedTileAction(
                                this,
                                Text2.Messages2.UV(),
                                Text2.Messages2.abK())
                        )
                    ),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abk()),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions)
                )
            );
        }
    }


    /// <summary>
    /// Under building type iP, two action kinds are handled. TK notifies the named tile abi. TL
    /// with data type il shows a positioned message at ClientConfig.Zero. This step has no main
    /// sequence.
    /// </summary>
    public class ResourceNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // The prelude skips cell scaling. If the popup and the iP branch both fail, tile abj
            // is selected through SelectTileByNameSequence.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                        this,
                        global::Core.ErrorCode.iP,
                        new global::Behaviors.ObjectSelector(
                            new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                                global::Game2.SlotKind.TK,
                                new global::TutorialSteps.BehaviourNode.NotifyNamedTileAction(
                                    this,
                                    Text2.Messages2.UV(),
                                    Text2.Messages2.abi()
                                )
                            ),
                            new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                                global::Game2.SlotKind.TL,
                                new global::TutorialSteps.BehaviourNode.ActionDataTypeFilter(
                                    global::Core.ErrorCode.il,
                                    new global::TutorialSteps.BehaviourNode.ShowPositionedMessageAction(
                                        this,
                                        Text2.Messages2.abJ(),
                                        global::Common2.ClientConfig.Zero,
                                        global::App.Views.DirectionOffsets.UpBack
                                    )
                                )
                            )
                        )
                    ),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abj())
                )
            );
        }
    }


    public class ScavengeNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // Tz comes second here, unlike the other four-action lists, where it is last.
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.Tz,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ
            };

            // ProductionBehaviour replaces the construction overlay at the head of the sequence.
            // The TK notification uses abO, and tile selection reuses abk from ShortNodeSet.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.ProductionBehaviour(this),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                        this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                            global::Game2.SlotKind.TK,
                            new global::TutorialSteps.BehaviourNode.NotifyNamedTileAction(
                                this,
                                Text2.Messages2.UV(),
                                Text2.Messages2.abO()
                            )
                        )
                    ),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abk()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions)
                )
            );
        }
    }


    public class CombatNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ,
                global::Game2.ButtonAction.Tz
            };

            // Follows RetreatNodeSet's selector, but the overlay uses abM instead of abc and the
            // prelude adds cell scaling and the delivery queue. Tile selection uses abm, and
            // production popup info uses abN with abn.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.am(this),
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abM()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abm()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.PopupInfoProductionBehaviour(
                        Text2.Messages2.abN(),
                        this,
                        Text2.Messages2.abn()
                    ),
                    new global::TutorialSteps.BehaviourNode.PopupInfoSimpleBehaviour(
                        Text2.Messages2.abN(),
                        this
                    ),
                    new global::TutorialSteps.BehaviourNode.StateCheckBehaviour(this)
                )
            );
        }
    }



    public class ExtendedNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ,
                global::Game2.ButtonAction.Tz
            };

            // MainRootBehaviour runs before am, which makes this the longest prelude in the
            // document. The selector matches GuardNodeSet's except that both popup info behaviours
            // use abg rather than abN.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.MainRootBehaviour(this),
                new global::TutorialSteps.BehaviourNode.am(this),
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abh()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.PopupInfoProductionBehaviour(
                        Text2.Messages2.abg(),
                        this,
                        Text2.Messages2.abI()
                    ),
                    new global::TutorialSteps.BehaviourNode.PopupInfoSimpleBehaviour(
                        Text2.Messages2.abg(),
                        this
                    ),
                    new global::TutorialSteps.BehaviourNode.StateCheckBehaviour(this)
                )
            );
        }
    }


    public class GuardNodeSet : global::TutorialSteps.BehaviourNode
    {
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            global::Game2.ButtonAction[] actions = new global::Game2.ButtonAction[]
            {
                global::Game2.ButtonAction.TradeClick,
                global::Game2.ButtonAction.TY,
                global::Game2.ButtonAction.TZ,
                global::Game2.ButtonAction.Tz
            };

            // Uses CombatNodeSet's layout with overlay abc, selection of tile abh, and production
            // popup info with abN and abI.
            return new global::Behaviors.ObjectSequence(
                new global::TutorialSteps.BehaviourNode.am(this),
                new global::TutorialSteps.BehaviourNode.ConstructionOverlayBehaviour(this, Text2.Messages2.abc()),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.DeliveryQueueBehaviour(this, Text2.Messages2.abD()),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abh()),
                    new global::TutorialSteps.BehaviourNode.ResourceRequirementCheck(this),
                    new global::TutorialSteps.BehaviourNode.GatedBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.MainSequenceBehaviour(this, actions),
                    new global::TutorialSteps.BehaviourNode.PopupInfoProductionBehaviour(
                        Text2.Messages2.abN(),
                        this,
                        Text2.Messages2.abI()
                    ),
                    new global::TutorialSteps.BehaviourNode.PopupInfoSimpleBehaviour(
                        Text2.Messages2.abN(),
                        this
                    ),
                    new global::TutorialSteps.BehaviourNode.StateCheckBehaviour(this)
                )
            );
        }
    }


    public class FeedNodeSet : global::TutorialSteps.BehaviourNode
    {
        /// <summary>
        /// The tree opens with an ObjectFilter around a TL action selector instead of an overlay.
        /// An il building shows effect abc. Otherwise ReadyStateCheckBehaviour, given my and mw,
        /// wraps an iP filter that shows effect abQ. ShowNotificationAction runs when neither
        /// applies. Both effects use ClientConfig(0, -1.2, 0).
        /// </summary>
        public override global::App.Threading.RuleNode<object> BuildRoot()
        {
            // After placement and cell scaling, the selector sends tile data (UV, abq, an empty
            // string, abE) only for iP buildings that also pass EntityContainsFilter and carry a
            // TK action. Otherwise it falls back to selecting tile abh.
            return new global::Behaviors.ObjectSequence(
                new global::Behaviors.ObjectFilter(
                    new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                        global::Game2.SlotKind.TL,
                        new global::Behaviors.ObjectSelector(
                            new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                                this,
                                global::Core.ErrorCode.il,
                                new global::TutorialSteps.BehaviourNode.ShowEffectAction(
                                    this,
                                    Text2.Messages2.abc(),
                                    new global::Common2.ClientConfig(0.0f, -1.2f, 0.0f)
                                )),
                            new global::TutorialSteps.BehaviourNode.ReadyStateCheckBehaviour(
                                this,
                                new global::Archive.EffectTable[]
                                {
                                    global::Archive.EffectTable.my,
                                    global::Archive.EffectTable.mw
                                },
                                new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                                    this,
                                    global::Core.ErrorCode.iP,
                                    new global::TutorialSteps.BehaviourNode.ShowEffectAction(
                                        this,
                                        Text2.Messages2.abQ(),
                                        new global::Common2.ClientConfig(0.0f, -1.2f, 0.0f)
                                    )
                                )
                            ),
                            new global::TutorialSteps.BehaviourNode.ShowNotificationAction(this)
                        )
                    )
                ),
                new global::TutorialSteps.BehaviourNode.PlaceTileSequence(this),
                new global::TutorialSteps.BehaviourNode.ScaleUpCellBehaviour(this),
                new global::TutorialSteps.BehaviourNode.ScaleCellBehaviour(this),
                new global::Behaviors.ObjectSelector(
                    new global::TutorialSteps.BehaviourNode.EntityPopupBehaviour(this),
                    new global::TutorialSteps.BehaviourNode.BuildingTypeIsFilter(
                        this,
                        global::Core.ErrorCode.iP,
                        new global::TutorialSteps.BehaviourNode.EntityContainsFilter(
                            this,
                            new global::TutorialSteps.BehaviourNode.ActionTypeFilter(
                                global::Game2.SlotKind.TK,
                                new global::TutorialSteps.BehaviourNode.SendTileDataAction(
                                    this,
                                    Text2.Messages2.UV(),
                                    Text2.Messages2.abq(),
                                    string.Empty,
                                    Text2.Messages2.abE()
                                )
                            )
                        )
                    ),
                    new global::TutorialSteps.BehaviourNode.SelectTileByNameSequence(this, Text2.Messages2.Ut(), Text2.Messages2.abh())
                )
            );
        }
    }
}
