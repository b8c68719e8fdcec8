/*
 * Builds the rule trees that decide how a tutorial step reacts to events on one map tile. Each
 * nested class is one of two kinds: a predicate node, which tests the incoming event value or the
 * target tile's state, or an action node, which dispatches a view message or sends a controller
 * request about that tile. Most nodes keep the BehaviourNode passed to their constructor and read
 * the session and target through it each time they run, so SetContext and SetTarget must be called
 * before those nodes are evaluated. The composite classes nest these nodes into selectors and
 * sequences keyed on event kind (Select, Tap, Place, Menu, Kx, Ky, Jp, Ku) and on the tile state
 * returned by GetNode(). View messages go out through the entity context cast to Dispatcher, and
 * requests go through the Command returned by GetController.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Threading;
using App.Views;
using Archive;
using Behaviors;
using Commands;
using Common2;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Life.Unity.Model;
using Life.Unity.Utility;
using Logging;
using Messages;
using Models;
using Nodes;
using Sessions;
using Text2;
using UnityEngine;
using Views;

namespace TutorialSteps
{
    public abstract partial class BehaviourNode : TutorialStepBase
    {
        /// <summary>
        /// Session shared by every nested node through GetContext. The view, controller, presenter
        /// and scope accessors below all derive from it, so it has to be set before any of them is
        /// called.
        /// </summary>
        private ISession context;

        /// <summary>
        /// The tile every predicate and action acts on. Nodes call GetTarget() each time they run
        /// instead of capturing the value, so calling SetTarget later redirects nodes that were
        /// already built. Nodes that dereference it throw if it is still null.
        /// </summary>
        private MapItem target;

        /// <summary>
        /// Each concrete step implements this to assemble its own tree from the nested node classes
        /// below.
        /// </summary>
        public abstract RuleNode<object> BuildRoot();

        public ISession GetContext()
        {
            return this.context;
        }

        public void SetContext(ISession value)
        {
            this.context = value;
        }

        public MapItem GetTarget()
        {
            return this.target;
        }

        public void SetTarget(MapItem value)
        {
            this.target = value;
        }

        /// <summary>
        /// Casts the session to IEntity. A session that does not implement IEntity makes this cast
        /// throw InvalidCastException, and a null session throws NullReferenceException on the
        /// call. GetController and GetPresenter follow the same pattern with GetTransform and
        /// GetSettings.
        /// </summary>
        public IEntityContext GetView()
        {
            return ((IEntity)this.GetContext()).GetContext();
        }

        public Command GetController()
        {
            return ((IEntity)this.GetContext()).GetTransform();
        }

        public NotificationContext GetPresenter()
        {
            return ((IEntity)this.GetContext()).GetSettings();
        }

        /// <summary>
        /// Unlike the three accessors above, this calls the session directly, with no IEntity cast.
        /// Its Context() store maps tiles to their view bodies and is used by the animation and
        /// visibility nodes.
        /// </summary>
        public ContactPresenter GetScope()
        {
            return this.GetContext().GetName();
        }

        /// <summary>
        /// Gives the target's view a short press bounce. NotifyNamedTileAction and ResetTileAction
        /// call it before anything else.
        /// </summary>
        private static void PlayPressAnimation(BehaviourNode owner)
        {
            // Fetches the body without a Contains check, unlike SetLayerAction and
            // SetChildrenActiveAction, so the target must already have a body in the scope store.
            ButterflyBody body = owner.GetScope().Context().Fetch(owner.GetTarget());
            // Saves the current scale before shrinking it, because that saved value is the tween's
            // end point. Example: a scale of (1,1,1) drops to (0.95,0.95,0.95) and is tweened back
            // to (1,1,1) over 0.2 seconds.
            var pos = body.GetTransform().localScale;
            body.GetTransform().localScale = body.GetTransform().localScale * 0.95f;
            var tween = TweenScale.Begin(body.GetTransform().gameObject, 0.2f, pos);
            // The first key has an out-tangent of 1 and the last key an in-tangent of −5, so the
            // curve h(t) = −6t³ + 6t² + t rises to about 1.6 near t ≈ 0.74 before it comes down to
            // 1 at t = 1. This gives an overshoot rather than a plain ease.
            tween.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, -5, 0));
        }

        /// <summary>
        /// Placement selection tree. For KxItem events, it shows the selection-marker children on
        /// Reserved tiles, and an unfiltered entry listed after that hides them. For Select events,
        /// it runs a sequence: first it chooses a name notification by tile state (Basic or
        /// Captured) or by event payload (Basic or Linked), then it turns the marker children on,
        /// through the ActiveStateFilter entry or the unfiltered entry after it.
        /// </summary>
        public sealed class PlaceTileSequence : ObjectFilter
        {
            public PlaceTileSequence(BehaviourNode owner) : base(new ObjectSelector(new RuleNode<object>[]
            {
                new PredicateSet.KxItemFilter(new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Reserved, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), true)),
                    new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), false)
                })),
                new BehaviourNode.ActionTypeFilter(SlotKind.Select, new ObjectSequence(new RuleNode<object>[]
                {
                    new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.NotifyTileDisplayAction(owner)),
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Captured, new PredicateSet.NoOpHandler()),
                        new BehaviourNode.ActionDataTypeFilter(ErrorCode.Basic, new BehaviourNode.NotifyTileNameAction(owner)),
                        new BehaviourNode.ActionDataTypeFilter(ErrorCode.Linked, new BehaviourNode.NotifyTileNameAction(owner))
                    }),
                    new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.ActiveStateFilter(owner, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), true)),
                        new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), true)
                    })
                }))
            }))
            {
            }
        }

        /// <summary>
        /// Same shape as PlaceTileSequence, with a wider Select branch. Producing and Upgrading
        /// tiles get the plain name, Ready tiles get the name with the owned suffix, and Basic and
        /// Linked payloads also use the suffixed form. Basic and Captured tiles keep the same
        /// handling as in PlaceTileSequence.
        /// </summary>
        public sealed class PlaceTileSequenceExtended : ObjectFilter
        {
            public PlaceTileSequenceExtended(BehaviourNode owner) : base(new ObjectSelector(new RuleNode<object>[]
            {
                new PredicateSet.KxItemFilter(new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Reserved, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), true)),
                    new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), false)
                })),
                new BehaviourNode.ActionTypeFilter(SlotKind.Select, new ObjectSequence(new RuleNode<object>[]
                {
                    new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Producing, new BehaviourNode.NotifyTileNameAction(owner)),
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Upgrading, new BehaviourNode.NotifyTileNameAction(owner)),
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Ready, new BehaviourNode.NotifyTileNameOffsetAction(owner)),
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.NotifyTileDisplayAction(owner)),
                        new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Captured, new PredicateSet.NoOpHandler()),
                        new BehaviourNode.ActionDataTypeFilter(ErrorCode.Basic, new BehaviourNode.NotifyTileNameOffsetAction(owner)),
                        new BehaviourNode.ActionDataTypeFilter(ErrorCode.Linked, new BehaviourNode.NotifyTileNameOffsetAction(owner))
                    }),
                    new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.ActiveStateFilter(owner, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), true)),
                        new BehaviourNode.SetChildrenActiveAction(owner, Messages2.SelectionMarkerName(), true)
                    })
                }))
            }))
            {
            }
        }

        public sealed partial class TileFilterSelector : ObjectConditional
        {
            /// <summary>
            /// Conditional node whose test is whether the target's Describe() returns a non-null
            /// value. The test, whenTrue and whenFalse are all handed to the ObjectConditional
            /// base. MainRootBehaviour uses it to pick between switching the highlight layer on or
            /// off.
            /// </summary>
            public TileFilterSelector(BehaviourNode owner, RuleNode<object> whenTrue, RuleNode<object> whenFalse) : base(new OwnerPresenceFilter { Owner = owner }.Matches, whenTrue, whenFalse) { }
            private sealed class OwnerPresenceFilter
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // Only Describe() is checked, and the event value is ignored. A null target
                    // throws here instead of returning false.
                    return !(null == Owner.GetTarget().Describe());
                }
            }
        }

        public partial class NotifyTileNameAction : ObjectActionRule
        {
            public NotifyTileNameAction(BehaviourNode owner) : base(new NotifyTileNameHandler { Owner = owner }.Execute) { }
            private sealed class NotifyTileNameHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// Dispatches a UnitNamedHolder with the footprint's DisplayName, read through a
                /// RequirementNode cast, and its Level, tagged with the target tile.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitNamedHolder
                    {
                        unit = this.Owner.GetTarget(), 
                        name = ((RequirementNode)this.Owner.GetTarget().GetFootprint()).DisplayName, 
                        index = this.Owner.GetTarget().GetFootprint().Level
                    });
                }
            }
        }

        public partial class NotifyTileNameOffsetAction : ObjectActionRule
        {
            public NotifyTileNameOffsetAction(BehaviourNode owner) : base(new NotifyTileNameOffsetHandler { Owner = owner }.Execute) { }
            private sealed class NotifyTileNameOffsetHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// Identical to NotifyTileNameAction except that Messages2.OwnedSuffix() is
                /// appended to the display name, for example DisplayName followed by the suffix
                /// string.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitNamedHolder
                    {
                        unit = this.Owner.GetTarget(), 
                        name = ((RequirementNode)this.Owner.GetTarget().GetFootprint()).DisplayName + Messages2.OwnedSuffix(), 
                        index = this.Owner.GetTarget().GetFootprint().Level
                    });
                }
            }
        }

        public partial class NotifyTileDisplayAction : ObjectActionRule
        {
            public NotifyTileDisplayAction(BehaviourNode owner) : base(new NotifyTileDisplayHandler { Owner = owner }.Execute) { }
            private sealed class NotifyTileDisplayHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// Takes the name from the first source that is present, in this order: the
                /// target's Describe() string, then the Block from GetValue() (using that block's
                /// own DisplayName and Level), then the footprint's DisplayName and Level.
                /// </summary>
                public void Execute(object value)
                {
                    if (this.Owner.GetTarget().Describe() != null)
                    {
                        ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitNamedHolder
                        {
                            unit = this.Owner.GetTarget(), 
                            name = this.Owner.GetTarget().Describe(), 
                            index = this.Owner.GetTarget().GetFootprint().Level
                        });
                        // Returning here keeps the later fallbacks from dispatching a second
                        // message for the same tile.
                        return;
                    }
                    if (null != this.Owner.GetTarget().GetValue())
                    {
                        Block block = this.Owner.GetTarget().GetValue();
                        ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitNamedHolder
                        {
                            unit = this.Owner.GetTarget(), 
                            name = ((RequirementNode)block).DisplayName, 
                            index = block.Level
                        });
                        // Stops after the block-based message. Only a tile with neither a
                        // Describe() string nor a block reaches the footprint fallback below.
                        return;
                    }
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitNamedHolder
                    {
                        unit = this.Owner.GetTarget(), 
                        name = ((RequirementNode)this.Owner.GetTarget().GetFootprint()).DisplayName, 
                        index = this.Owner.GetTarget().GetFootprint().Level
                    });
                }
            }
        }

        public sealed class SelectTileByNameSequence : ObjectGuard
        {
            /// <summary>
            /// On a Basic tile, a Tap event plays the press animation and requests the named popup.
            /// The title and body strings are forwarded unchanged to NotifyNamedTileAction, which
            /// decides where each one goes in the request.
            /// </summary>
            public SelectTileByNameSequence(BehaviourNode owner, string title, string body) : base(new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new BehaviourNode.NotifyNamedTileAction(owner, title, body))))
            {
            }
        }

        public sealed class ScaleUpCellBehaviour : ObjectFilter
        {
            /// <summary>
            /// For KxItem events on a Basic tile whose footprint extents both lie within 2..10, it
            /// shrinks the tile and tweens it back, then attaches the ScaleUpHint view at position
            /// (0,1,0) with the DownBack offset. Example: extents (10,2) pass, while (1,5) or
            /// (5,11) do nothing.
            /// </summary>
            public ScaleUpCellBehaviour(BehaviourNode owner) : base(new PredicateSet.KxItemFilter(new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.TileRectFilter(owner, 2, 10, 2, 10, new ObjectSequence(new RuleNode<object>[]
			{
				new BehaviourNode.ScaleDownTileAction(owner), 
				new BehaviourNode.ShowPositionedMessageAction(owner, Messages2.ScaleUpHint(), new ClientConfig(0f, 1f, 0f), DirectionOffsets.DownBack)
			})))))
            {
            }
        }

        public sealed class ScaleCellBehaviour : ObjectFilter
        {
            /// <summary>
            /// For Select events whose payload is ErrorCode.Basic, it attaches ScaleHint at
            /// ClientConfig.Zero with the DownBack offset on tiles in the same 2..10 extent window.
            /// Here the event payload is tested, not the tile's own state.
            /// </summary>
            public ScaleCellBehaviour(BehaviourNode owner) : base(new ObjectSelector(new RuleNode<object>[]
			{
				new BehaviourNode.ActionTypeFilter(SlotKind.Select, new BehaviourNode.ActionDataTypeFilter(ErrorCode.Basic, new BehaviourNode.TileRectFilter(owner, 2, 10, 2, 10, new BehaviourNode.ShowPositionedMessageAction(owner, Messages2.ScaleHint(), ClientConfig.Zero, DirectionOffsets.DownBack))))
			}))
            {
            }
        }

        public sealed class DualBranchBehaviour : ObjectFilter
        {
            /// <summary>
            /// Applies the same three-entry highlight choice to two event sources: TargetedEvent
            /// Select events and KxItem events. Ready or Producing tiles hide the highlight child,
            /// Basic tiles show it, and the unfiltered last entry hides it. The two inner selectors
            /// are separate instances with identical contents.
            /// </summary>
            public DualBranchBehaviour(BehaviourNode owner) : base(new ObjectSelector(new RuleNode<object>[]
			{
				new BehaviourNode.TypeCheckFilter(new BehaviourNode.ActionTypeFilter(SlotKind.Select, new ObjectSelector(new RuleNode<object>[]
				{
					new BehaviourNode.ProductionStateFilter(owner, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.HighlightChildName(), false)),
					new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.HighlightChildName(), true)),
					new BehaviourNode.SetChildrenActiveAction(owner, Messages2.HighlightChildName(), false)
				}))), 
				new PredicateSet.KxItemFilter(new ObjectSelector(new RuleNode<object>[]
				{
					new BehaviourNode.ProductionStateFilter(owner, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.HighlightChildName(), false)),
					new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.SetChildrenActiveAction(owner, Messages2.HighlightChildName(), true)),
					new BehaviourNode.SetChildrenActiveAction(owner, Messages2.HighlightChildName(), false)
				}))
			}))
            {
            }
        }

        public sealed class ResourceCheckBehaviour : ObjectGuard
        {
            /// <summary>
            /// For a Reserved tile and a Tap event, it compares the footprint display name with
            /// ClosedShopName. An exact match requests the closed-shop popup, and an unfiltered
            /// entry after it requests the open-shop popup. Both actions play the press animation
            /// first.
            /// </summary>
            public ResourceCheckBehaviour(BehaviourNode owner) : base(new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Reserved, new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new ObjectSelector(new RuleNode<object>[]
			{
				new BehaviourNode.TileNameEqualsFilter(owner, Messages2.ClosedShopName(), new BehaviourNode.NotifyNamedTileAction(owner, Messages2.ShopTitle(), Messages2.ShopClosedMessage())), 
				new BehaviourNode.NotifyNamedTileAction(owner, Messages2.ShopTitle(), Messages2.ShopOpenMessage())
			}))))
            {
            }
        }

        public sealed class GatedBehaviour : ObjectGuard
        {
            /// <summary>
            /// For a Captured tile and a Select event, it runs OpenDetailPanelAction, which sends a
            /// DeleteRequest for the target through the controller.
            /// </summary>
            public GatedBehaviour(BehaviourNode owner) : base(new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Captured, new BehaviourNode.ActionTypeFilter(SlotKind.Select, new BehaviourNode.OpenDetailPanelAction(owner))))
            {
            }
        }

        public partial class OpenDetailPanelAction : ObjectActionRule
        {
            public OpenDetailPanelAction(BehaviourNode owner) : base(new OpenDetailPanelHandler { Owner = owner }.Execute) { }
            private sealed class OpenDetailPanelHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    // The request carries only the target node. The event value is not read.
                    this.Owner.GetController().Execute(new DeleteRequest
                    {
                        node = this.Owner.GetTarget()
                    });
                }
            }
        }

        public sealed class ResourceRequirementCheck : ObjectGuard
        {
            /// <summary>
            /// For a Completed tile and a Tap event, it plays the press animation and requests the
            /// collect popup with CollectTitle and CollectMessage.
            /// </summary>
            public ResourceRequirementCheck(BehaviourNode owner) : base(new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Completed, new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new BehaviourNode.NotifyNamedTileAction(owner, Messages2.CollectTitle(), Messages2.CollectMessage()))))
            {
            }
        }

        public sealed class MainSequenceBehaviour : ObjectGuard
        {
            /// <summary>
            /// Runs only for targets whose GetContainer() equals Mode.Placement. Place events send
            /// the route/deliverables message. Ky events request a move to the event's coordinates
            /// when IsDifferentFrom reports a change, and then send the building message. Jp events
            /// re-send the tile's own coordinates and then the building message. Ku events do the
            /// same as Jp, but query the event actor's items and send an ErrorEvent request before
            /// the building message.
            /// </summary>
            public MainSequenceBehaviour(BehaviourNode owner, ButtonAction[] actions) : base(new BehaviourNode.CategoryFilter(owner, Mode.Placement, new ObjectSelector(new RuleNode<object>[]
			{
				new BehaviourNode.ActionTypeFilter(SlotKind.Place, new BehaviourNode.CollectDeliverablesBehaviour(owner, actions)), 
				new PredicateSet.KyFilter(new ObjectSequence(new RuleNode<object>[]
				{
					new BehaviourNode.TileFilterAction(owner, new ObjectSequence(new RuleNode<object>[]
					{
						new BehaviourNode.UpdateTileInfoAction(owner)
					})), 
					new BehaviourNode.ShowBuildingMessageAction(owner)
				})), 
				new PredicateSet.JpFilter(new ObjectSequence(new RuleNode<object>[]
				{
					new BehaviourNode.UpdateTileInfoFromDataAction(owner), 
					new BehaviourNode.ShowBuildingMessageAction(owner)
				})), 
				new PredicateSet.KuFilter(new ObjectSequence(new RuleNode<object>[]
				{
					new BehaviourNode.UpdateTileInfoFromDataAction(owner), 
					new BehaviourNode.OpenPanelAction(owner), 
					new BehaviourNode.ShowBuildingMessageAction(owner)
				}))
			})))
            {
            }
        }

        public partial class TileFilterAction : ObjectFilter
        {
            /// <summary>
            /// The predicate passes amount, maxAmount, kind and source to IsDifferentFrom. These
            /// are the same four fields that UpdateTileInfoAction copies into its MoveRequest, so
            /// the test and the move always use identical inputs.
            /// </summary>
            public TileFilterAction(BehaviourNode owner, RuleNode<object> child) : base(new TileFilterHandler { Owner = owner }.Matches, child) { }
            private sealed class TileFilterHandler
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // The value must be an ActionEvent. For any other type the as-cast yields
                    // null, and reading its fields throws NullReferenceException.
                    ActionEvent actionEvent = value as ActionEvent;
                    return this.Owner.GetTarget().IsDifferentFrom(actionEvent.amount, actionEvent.maxAmount, actionEvent.kind, actionEvent.source);
                }
            }
        }

        public sealed partial class CollectDeliverablesBehaviour : ObjectActionRule
        {
            /// <summary>
            /// Dispatches a UnitRouteHolder carrying the target and the button actions. It removes
            /// None entries when the footprint lists no deliverables.
            /// </summary>
            public CollectDeliverablesBehaviour(BehaviourNode owner, ButtonAction[] items) : base(new CollectDeliverablesHandler { Owner = owner, Items = items }.Execute) { }
            private sealed class CollectDeliverablesHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// The button actions sent with the target. Execute may replace this array with a
                /// filtered copy, and that copy is kept for later runs.
                /// </summary>
                public ButtonAction[] Items;

                /// <summary>
                /// Delegate created lazily on first need and shared by all handler instances. It
                /// only wraps IsNotNone.
                /// </summary>
                private static Func<ButtonAction, bool> NotNoneCache;

                public void Execute(object value)
                {
                    // When the footprint's Deliverable-family list is empty, ButtonAction.None
                    // entries are removed and the result is stored back into Items. Example: {A,
                    // None, B} becomes {A, B}. If there is one deliverable or more, the array is
                    // sent unchanged.
                    if (((RequirementNode)this.Owner.GetTarget().GetFootprint()).GetItemsForFamily(ShortcutKey.Deliverable).Count == 0)
                    {
                        if (CollectDeliverablesHandler.NotNoneCache == null)
                        {
                            CollectDeliverablesHandler.NotNoneCache = new Func<ButtonAction, bool>(CollectDeliverablesHandler.IsNotNone);
                        }
                        this.Items = Enumerables.ToArray<ButtonAction>(Enumerables.Where<ButtonAction>(this.Items, CollectDeliverablesHandler.NotNoneCache));
                    }
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitRouteHolder
                    {
                        unit = this.Owner.GetTarget(), 
                        routePoints = this.Items
                    });
                }

                private static bool IsNotNone(ButtonAction action)
                {
                    return !(ButtonAction.None == action);
                }
            }
        }

        public sealed partial class ShowBuildingMessageAction : ObjectActionRule
        {
            /// <summary>
            /// Sends a UnitRefHolder carrying only the target. MainSequenceBehaviour puts it last
            /// in each of its Ky, Jp and Ku sequences.
            /// </summary>
            public ShowBuildingMessageAction(BehaviourNode owner) : base(new ShowBuildingMessageHandler { Owner = owner }.Execute) { }
            private sealed class ShowBuildingMessageHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitRefHolder
                    {
                        unit = this.Owner.GetTarget()
                    });
                }
            }
        }

        public sealed partial class UpdateTileInfoAction : ObjectActionRule
        {
            public UpdateTileInfoAction(BehaviourNode owner) : base(new UpdateTileInfoHandler { Owner = owner }.Execute) { }
            private sealed class UpdateTileInfoHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    // The value must be an ActionEvent, as in TileFilterAction. Its fields are
                    // mapped as source → location, amount → x, maxAmount → y and kind → flags.
                    ActionEvent actionEvent = value as ActionEvent;
                    this.Owner.GetController().Execute(new MoveRequest
                    {
                        node = this.Owner.GetTarget(), 
                        location = actionEvent.source, 
                        x = actionEvent.amount, 
                        y = actionEvent.maxAmount, 
                        flags = actionEvent.kind
                    });
                }
            }
        }

        public sealed partial class UpdateTileInfoFromDataAction : ObjectActionRule
        {
            public UpdateTileInfoFromDataAction(BehaviourNode owner) : base(new UpdateTileInfoFromDataHandler { Owner = owner }.Execute) { }
            private sealed class UpdateTileInfoFromDataHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    // Builds the same MoveRequest from the tile's current data instead of from an
                    // event. The location comes from the counters of the parent reached through a
                    // MessageBase cast of the target, x and y come from GetX and GetY, and flags
                    // come from GetLevel.
                    this.Owner.GetController().Execute(new MoveRequest
                    {
                        node = this.Owner.GetTarget(), 
                        location = ((Sessions.MessageBase)this.Owner.GetTarget()).GetParent().Counters().GetItem(), 
                        x = this.Owner.GetTarget().GetX(), 
                        y = this.Owner.GetTarget().GetY(), 
                        flags = this.Owner.GetTarget().GetLevel()
                    });
                }
            }
        }

        public sealed partial class OpenPanelAction : ObjectActionRule
        {
            public OpenPanelAction(BehaviourNode owner) : base(new OpenPanelHandler { Owner = owner }.Execute) { }
            private sealed class OpenPanelHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    // The value must be a ValidatedActorEvent. The actor it names is queried, and
                    // OnCompleted runs whenever the controller invokes the callback.
                    ValidatedActorEvent actorEvent = value as ValidatedActorEvent;
                    this.Owner.GetController().Execute(new ItemQueryRequest
                    {
                        Item = actorEvent.GetActor(), 
                        Callback = new Action<bool, IList<QuantifiedNode>>(this.OnCompleted)
                    });
                }

                /// <summary>
                /// Both arguments are ignored. Whatever the query returns, a BasicRequest carrying
                /// a new ErrorEvent is sent for the target.
                /// </summary>
                public void OnCompleted(bool success, IList<QuantifiedNode> items)
                {
                    this.Owner.GetController().Execute(new BasicRequest
                    {
                        Source = this.Owner.GetTarget(), 
                        Context = new ErrorEvent()
                    });
                }
            }
        }

        public sealed class ReadyStateCheckBehaviour : ObjectPredicateRule
        {
            /// <summary>
            /// Predicate that asks the controller for the footprint's Resource-family items and
            /// passes when any returned unit's parent is in Entries.
            /// </summary>
            public ReadyStateCheckBehaviour(BehaviourNode owner, IEnumerable<EffectTable> entries, RuleNode<object> child) : base(new ReadyStateCheckHandler { Owner = owner, Entries = entries }.Evaluate, child) { }
            private sealed class ReadyStateCheckHandler
            {
                public BehaviourNode Owner;

                public IEnumerable<EffectTable> Entries;

                public bool Evaluate(object value)
                {
                    // A new scope is created for each evaluation to hold the result that the
                    // callback writes. It starts at false.
                    ReadyStateCallbackScope scope = new ReadyStateCallbackScope();
                    scope.Parent = this;
                    scope.Result = false;
                    this.Owner.GetController().Execute(new BatchItemRequest
                    {
                        Items = ((RequirementNode)this.Owner.GetTarget().GetFootprint()).GetItemsForFamily(ShortcutKey.Resource), 
                        Callback = new Action<ICollection<Unit>>(scope.OnItemsReceived)
                    });
                    // Reads the scope straight after Execute returns. The value reflects the
                    // callback only if the controller invoked it before returning; otherwise it is
                    // still false.
                    return scope.Result;
                }

                private sealed class ReadyStateCallbackScope
                {
                    public ReadyStateCheckHandler Parent;

                    public bool Result;

                    public void OnItemsReceived(ICollection<Unit> items)
                    {
                        ContainedEntityFilter filter = new ContainedEntityFilter();
                        filter.Scope = this;
                        filter.Parent = this.Parent;
                        // Copies Entries into a new ItemBuffer on every callback, then tests each
                        // received unit's GetParent() against it. An empty item collection gives
                        // false.
                        filter.Entries = new ItemBuffer<EffectTable>(this.Parent.Entries);
                        this.Result = Enumerables.Any<Unit>(items, new Func<Unit, bool>(filter.Matches));
                    }

                    private sealed class ContainedEntityFilter
                    {
                        public ReadyStateCallbackScope Scope;

                        public ReadyStateCheckHandler Parent;

                        public ItemBuffer<EffectTable> Entries;

                        public bool Matches(Unit unit)
                        {
                            return this.Entries.Contains(unit.GetParent());
                        }
                    }
                }
            }
        }

        public sealed partial class TypeCheckFilter : ObjectGuard
        {
            /// <summary>
            /// Passes when the value is any TargetedEvent, whatever its slot kind or payload. Null
            /// fails.
            /// </summary>
            public TypeCheckFilter(RuleNode<object> child) : base(IsTargetedEvent, child) { }
            private static Func<object, bool> TypeCheckCache;

            private static bool IsTargetedEvent(object value)
            {
                return value is TargetedEvent;
            }
        }

        public sealed partial class ActionTypeFilter : ObjectGuard
        {
            public ActionTypeFilter(SlotKind actionType, RuleNode<object> child) : base(new ActionTypeMatcher { ActionType = actionType }.Matches, child) { }
            private sealed class ActionTypeMatcher
            {
                public SlotKind ActionType;

                public bool Matches(object value)
                {
                    // Requires a TargetedEvent whose GetTarget() equals ActionType. Values that
                    // are not TargetedEvents, including null, fail on the is-check before the
                    // comparison.
                    return value is TargetedEvent && this.ActionType == (value as TargetedEvent).GetTarget();
                }
            }
        }

        public sealed class TileIdFilter : ObjectGuard
        {
            public TileIdFilter(BehaviourNode owner, uint tileId, RuleNode<object> child) : base(new TileIdMatcher { Owner = owner, TileId = tileId }.Matches, child) { }
            private sealed class TileIdMatcher
            {
                public BehaviourNode Owner;

                public uint TileId;

                public bool Matches(object value)
                {
                    // Casts the footprint to ModelEntity and compares its Id with TileId for exact
                    // equality.
                    return ((ModelEntity)this.Owner.GetTarget().GetFootprint()).Id == this.TileId;
                }
            }
        }

        public sealed class TileCoordinateFilter : ObjectGuard
        {
            public TileCoordinateFilter(BehaviourNode owner, uint x3, uint y3, RuleNode<object> child) : base(new TileCoordinateMatcher { Owner = owner, X3 = x3, Y3 = y3 }.Matches, child) { }
            private sealed class TileCoordinateMatcher
            {
                public BehaviourNode Owner;

                public uint X3;

                public uint Y3;

                public bool Matches(object value)
                {
                    // Exact match on both axes: X3 against LeftExtent and Y3 against RightExtent.
                    // TileRectFilter is the range form of this test.
                    return this.X3 == this.Owner.GetTarget().GetFootprint().LeftExtent && this.Y3 == this.Owner.GetTarget().GetFootprint().RightExtent;
                }
            }
        }

        public sealed partial class TileRectFilter : ObjectGuard
        {
            public TileRectFilter(BehaviourNode owner, uint minX, uint maxX, uint minY, uint maxY, RuleNode<object> child) : base(new TileRectMatcher { Owner = owner, MinX = minX, MaxX = maxX, MinY = minY, MaxY = maxY }.Matches, child) { }
            private sealed class TileRectMatcher
            {
                public BehaviourNode Owner;

                public uint MinX;

                public uint MaxX;

                public uint MinY;

                public uint MaxY;

                public bool Matches(object value)
                {
                    // All four bounds are inclusive. With 2, 10, 2, 10, extents (2,10) and (10,2)
                    // pass, while (1,5) or (5,11) fail. If a minimum is greater than its maximum,
                    // nothing passes on that axis.
                    return this.MinX <= this.Owner.GetTarget().GetFootprint().LeftExtent && this.MaxX >= this.Owner.GetTarget().GetFootprint().LeftExtent && this.MinY <= this.Owner.GetTarget().GetFootprint().RightExtent && this.MaxY >= this.Owner.GetTarget().GetFootprint().RightExtent;
                }
            }
        }

        public sealed partial class TileNameFilter : ObjectGuard
        {
            public TileNameFilter(BehaviourNode owner, string name, RuleNode<object> child) : base(new TileNameMatcher { Owner = owner, Name = name }.Matches, child) { }
            private sealed class TileNameMatcher
            {
                public BehaviourNode Owner;

                public string Name;

                public bool Matches(object value)
                {
                    // Takes the owners of the target's parent through the TimedNode cast, narrows
                    // them to the scope store with FilterByScope, and passes when any remaining
                    // entry's parent DisplayName equals Name. An empty result fails.
                    return Enumerables.Any<MappedEntry>(ScopeExtensions.FilterByScope(((TimedNode)this.Owner.GetTarget()).GetParent().GetOwner(), ((TrackerBase)this.Owner.GetScope()).Context()), new Func<MappedEntry, bool>(this.MatchesName));
                }

                public bool MatchesName(MappedEntry entry)
                {
                    // string.Equals with two strings is ordinal and case-sensitive, and two nulls
                    // compare equal.
                    return string.Equals(entry.GetParent().DisplayName, this.Name);
                }
            }
        }

        public sealed partial class ItemCountPositiveCheck : ObjectGuard
        {
            public ItemCountPositiveCheck(BehaviourNode owner, RuleNode<object> child) : base(new ItemCountPositiveMatcher { Owner = owner }.Matches, child) { }
            private sealed class ItemCountPositiveMatcher
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // Passes only when the target has at least one path node.
                    return 0 < this.Owner.GetTarget().GetPathNodes().Count;
                }
            }
        }

        public sealed class ItemCountAtLeastFilter : ObjectGuard
        {
            public ItemCountAtLeastFilter(BehaviourNode owner, int minCount, RuleNode<object> child) : base(new ItemCountMatcher { Owner = owner, MinCount = minCount }.Matches, child) { }
            private sealed class ItemCountMatcher
            {
                public BehaviourNode Owner;

                public int MinCount;

                public bool Matches(object value)
                {
                    // Inclusive lower bound. With MinCount 3, three path nodes pass and two fail.
                    // A MinCount of 0 or less passes for any tile.
                    return this.MinCount <= this.Owner.GetTarget().GetPathNodes().Count;
                }
            }
        }

        public sealed class ItemValidityCheck : ObjectGuard
        {
            public ItemValidityCheck(BehaviourNode owner, RuleNode<object> child) : base(new ItemValidityChecker { Owner = owner }.Matches, child) { }
            private sealed class ItemValidityChecker
            {
                public BehaviourNode Owner;

                private static Func<Component2, bool> CategoryFilterCache;

                public bool Matches(object value)
                {
                    // Takes the footprint's Resource-family items. An empty list returns false
                    // before the cached delegate is ever created.
                    IList<Component2> items = ((RequirementNode)this.Owner.GetTarget().GetFootprint()).GetItemsForFamily(ShortcutKey.Resource);
                    if (items.Count == 0)
                    {
                        return false;
                    }
                    if (ItemValidityChecker.CategoryFilterCache == null)
                    {
                        ItemValidityChecker.CategoryFilterCache = new Func<Component2, bool>(ItemValidityChecker.IsValidCategory);
                    }
                    return Enumerables.Any<Component2>(items, ItemValidityChecker.CategoryFilterCache);
                }

                private static bool IsValidCategory(Component2 item)
                {
                    // An item counts when its owner's Category is neither Empty nor Locked. One
                    // such item is enough for the check to pass.
                    return ((ModelEntity)item.GetOwner()).Category != ShortcutKey.Empty && ((ModelEntity)item.GetOwner()).Category != ShortcutKey.Locked;
                }
            }
        }

        public sealed partial class TileNameEqualsFilter : ObjectGuard
        {
            public TileNameEqualsFilter(BehaviourNode owner, string name, RuleNode<object> child) : base(new TileNameEqualsMatcher { Owner = owner, Name = name }.Matches, child) { }
            private sealed class TileNameEqualsMatcher
            {
                public BehaviourNode Owner;

                public string Name;

                public bool Matches(object value)
                {
                    // string.Compare(string, string) is culture-sensitive and case-sensitive,
                    // unlike the ordinal string.Equals in TileNameFilter. A null Name compares
                    // equal only to a null DisplayName.
                    return 0 == string.Compare(((RequirementNode)this.Owner.GetTarget().GetFootprint()).DisplayName, this.Name);
                }
            }
        }

        public sealed class BuildingTypeFilter : ObjectGuard
        {
			public BuildingTypeFilter(BehaviourNode owner, ErrorCode type, RuleNode<object> child) : base(new BuildingTypeMatcher { Owner = owner, Type = type }.Matches, child) { }
			private sealed class BuildingTypeMatcher
			{
                public BehaviourNode Owner;
				public ErrorCode Type;
                
				public bool Matches(object value)
				{
					// Passes when the target's GetNode() equals Type. BuildingTypeIsFilter and
					// BuildingTypeMatchBehaviour run the same test, the latter on the ObjectFilter
					// base.
					return this.Type == this.Owner.GetTarget().GetNode();
				}
			}
        }

        public sealed partial class BuildingTypeExcludeFilter : ObjectGuard
        {
            public BuildingTypeExcludeFilter(BehaviourNode owner, ErrorCode[] types, RuleNode<object> child) : base(new BuildingTypeExcludeMatcher { Owner = owner, Types = types }.Matches, child) { }
            private sealed class BuildingTypeExcludeMatcher
            {
                public BehaviourNode Owner;

                public ErrorCode[] Types;

                public bool Matches(object value)
                {
                    // Passes when the tile's state is absent from Types, so an empty array lets
                    // every state through. DeliveryQueueBehaviour passes {Upgrading, Producing}.
                    return !Enumerables.Contains<ErrorCode>(this.Types, this.Owner.GetTarget().GetNode());
                }
            }
        }

        public sealed class ActionTargetTypeFilter : ObjectGuard
        {
            public ActionTargetTypeFilter(ErrorCode type, RuleNode<object> child) : base(new ActionTargetMatcher { Type = type }.Matches, child) { }
            private sealed class ActionTargetMatcher
            {
                public ErrorCode Type;

                public bool Matches(object value)
                {
                    TargetedEvent targetedEvent = value as TargetedEvent;
                    // Requires a Select TargetedEvent whose payload, unboxed to ErrorCode, equals
                    // Type. The payload is unboxed directly, so every Select event that reaches
                    // this test must carry a boxed ErrorCode.
                    return targetedEvent != null && SlotKind.Select == targetedEvent.GetTarget() && this.Type == (ErrorCode)targetedEvent.GetPayload();
                }
            }
        }

        public sealed partial class BuildingTypeIsFilter : ObjectGuard
        {
            public BuildingTypeIsFilter(BehaviourNode owner, ErrorCode type, RuleNode<object> child) : base(new BuildingTypeMatcherFilter { Owner = owner, Type = type }.Matches, child) { }
            private sealed class BuildingTypeMatcherFilter
            {
                public BehaviourNode Owner;

                public ErrorCode Type;

                public bool Matches(object value)
                {
                    // The state test that nearly all the composite trees use to branch. The state
                    // is read when the node runs, so state changes between events are seen.
                    return this.Type == this.Owner.GetTarget().GetNode();
                }
            }
        }

        public sealed partial class ActiveStateFilter : ObjectGuard
        {
            public ActiveStateFilter(BehaviourNode owner, RuleNode<object> child) : base(new ActiveStateMatcher { Owner = owner }.Matches, child) { }
            private sealed class ActiveStateMatcher
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // Returns false for Basic, Working, Completed and Ready. It returns true for
                    // Idle, Producing, Upgrading and every state the switch does not name, such as
                    // Reserved or Captured.
                    ErrorCode state = this.Owner.GetTarget().GetNode();
                    switch (state)
                    {
                        case ErrorCode.Basic:
                        case ErrorCode.Working:
                        case ErrorCode.Completed:
                        case ErrorCode.Ready:
                            break;
                        case ErrorCode.Idle:
                        case ErrorCode.Producing:
                        case ErrorCode.Upgrading:
                        default:
                            return true;
                    }
                    return false;
                }
            }
        }

        public sealed partial class CategoryFilter : ObjectGuard
        {
            public CategoryFilter(BehaviourNode owner, Mode kind, RuleNode<object> child) : base(new CategoryMatcher { Owner = owner, Kind = kind }.Matches, child) { }
            private sealed class CategoryMatcher
            {
                public BehaviourNode Owner;

                public Mode Kind;

                public bool Matches(object value)
                {
                    // Compares the target's GetContainer() with Kind. MainSequenceBehaviour uses
                    // this to limit its tree to Mode.Placement.
                    return this.Kind == this.Owner.GetTarget().GetContainer();
                }
            }
        }

        public sealed class BuildingTypeMatchBehaviour : ObjectFilter
        {
            public BuildingTypeMatchBehaviour(BehaviourNode owner, ErrorCode type, RuleNode<object> child) : base(new BuildingTypeMatchHandler { Owner = owner, Type = type }.Matches, child) { }
            private sealed class BuildingTypeMatchHandler
            {
                public BehaviourNode Owner;

                public ErrorCode Type;

                public bool Matches(object value)
                {
                    // Same state equality test as BuildingTypeIsFilter, on the ObjectFilter base
                    // instead of ObjectGuard.
                    return this.Type == this.Owner.GetTarget().GetNode();
                }
            }
        }

		public sealed partial class ActionDataTypeFilter : ObjectGuard
		{
		    public ActionDataTypeFilter(ErrorCode type, RuleNode<object> child) : base(new ActionDataTypeMatcher { Type = type }.Matches, child) { }
		    private sealed class ActionDataTypeMatcher
		    {
		        public ErrorCode Type;

		        public bool Matches(object value)
		        {
		            // Three checks in order: the value is a TargetedEvent, its payload is
		            // non-null, and the payload unboxed to ErrorCode equals Type. Short-circuiting
		            // means a null payload fails without unboxing. The slot kind is not examined.
		            return value is TargetedEvent && (value as TargetedEvent).GetPayload() != null && this.Type == (ErrorCode)(value as TargetedEvent).GetPayload();
		        }
		    }
		}

		public sealed class ActionDataTypeBehaviour : ObjectFilter
		{
			public ActionDataTypeBehaviour(ErrorCode type, RuleNode<object> child) : base(new ActionDataTypeChecker { Type = type }.Matches, child) { }
			private sealed class ActionDataTypeChecker
			{
				public ErrorCode Type;

				public bool Matches(object value)
				{
					// Identical test to ActionDataTypeFilter, on the ObjectFilter base.
					return value is TargetedEvent && (value as TargetedEvent).GetPayload() != null && this.Type == (ErrorCode)(value as TargetedEvent).GetPayload();
				}
			}
		}

		public sealed class ActionDataTypeExcludeFilter : ObjectGuard
		{
			public ActionDataTypeExcludeFilter(ErrorCode type, RuleNode<object> child) : base(new ActionDataTypeExcluder { Type = type }.Matches, child) { }
			private sealed class ActionDataTypeExcluder
			{
				public ErrorCode Type;

				public bool Matches(object value)
				{
					// Only the last comparison is inverted. A null payload or a value that is not
					// a TargetedEvent still fails, so this is not the exact negation of
					// ActionDataTypeFilter.
					return value is TargetedEvent && (value as TargetedEvent).GetPayload() != null && this.Type != (ErrorCode)(value as TargetedEvent).GetPayload();
				}
			}
		}

		public sealed class ActionDataTypeExcludeBehaviour : ObjectFilter
		{
			public ActionDataTypeExcludeBehaviour(ErrorCode type, RuleNode<object> child) : base(new ActionDataTypeExcludeChecker { Type = type }.Matches, child) { }
			private sealed class ActionDataTypeExcludeChecker
			{
				public ErrorCode Type;

				public bool Matches(object value)
				{
					// Same inverted test as ActionDataTypeExcludeFilter, on the ObjectFilter base.
					return value is TargetedEvent && (value as TargetedEvent).GetPayload() != null && this.Type != (ErrorCode)(value as TargetedEvent).GetPayload();
				}
			}
		}

        public sealed class RewardContentFilter : ObjectGuard
        {
            public RewardContentFilter(RuleNode<object> child) : base(IsStyleApplied, child) { }
            private static Func<object, bool> ContentCheckCache;

            private static bool IsStyleApplied(object value)
            {
                // Passes when the value is a ComponentMessage whose component is a StyleApplied.
                return value != null && value as ComponentMessage != null && (value as ComponentMessage).component is StyleApplied;
            }
        }

		public sealed class RewardOwnerFilter : ObjectGuard
        {
			public RewardOwnerFilter(BehaviourNode owner, RuleNode<object> child) : base(new RewardOwnerMatcher { Owner = owner }.Matches, child) { }
			private sealed class RewardOwnerMatcher
			{
				public BehaviourNode Owner;
                
				public bool Matches(object value)
				{
                    // The value must be a ComponentMessage whose component is an ItemBatchMessage.
                    // Otherwise the as-casts yield null and the next line throws.
                    ItemBatchMessage map = ((value as ComponentMessage).component as ItemBatchMessage);
           
					// Both sides are cast to Sessions.MessageBase before ==, so any equality
					// operator defined for that type decides the match. A batch context that is
					// not a MapItem becomes null and matches only a null target.
					return (Sessions.MessageBase)(map.context as MapItem) == (Sessions.MessageBase)this.Owner.GetTarget();
				}
			}
		}

        public sealed class EntityContainsFilter : ObjectGuard
        {
            public EntityContainsFilter(BehaviourNode owner, RuleNode<object> child) : base(new EntityContainsMatcher { Owner = owner }.Matches, child) { }
            private sealed class EntityContainsMatcher
            {
                public BehaviourNode Owner;
                
                public bool Matches(object value)
                {
                    // Reads the TrackedItems root from the session settings, the same source
                    // GetPresenter uses, and asks whether the target's shape fits into it.
                    SecondaryItem root = ((IEntity)this.Owner.GetContext()).GetSettings().Get<TrackedItems>().Root();
                    return this.Owner.GetTarget().CanFitShape(root);
                }
            }
        }

		public sealed partial class ElapsedTimeFilter : ObjectGuard
		{
			public ElapsedTimeFilter(BehaviourNode owner, RuleNode<object> child) : base(new ElapsedTimeCheck { Owner = owner }.Matches, child) { }
			private sealed class ElapsedTimeCheck
			{
				public BehaviourNode Owner;

				public bool Matches(object value)
				{
					// The interval is read from the parent's Opacity2 and is used as a number of
					// seconds below.
					float interval = ((TimedNode)this.Owner.GetTarget()).GetParent().Opacity2;
					// Describe() on the TimedNode view supplies the tick count of the reference
					// time.
					DateTime acquisitionTime = new DateTime(((TimedNode)this.Owner.GetTarget()).Describe());
					long threshold;
					long now;
					DateTime start = acquisitionTime.AddSeconds((double)(interval * -1f));
					// The threshold works out to reference − interval + 0.1 × interval, which is
					// reference − 0.9 × interval. Example: with an interval of 100, the threshold
					// is 90 seconds before the reference time.
					threshold = start.AddSeconds((double)(interval * 0.1f)).Ticks;
					// The current time in ticks is taken from GetTotalBytes() on the scope store.
					// The filter passes once that value is strictly later than the threshold.
					now = ((TrackerBase)this.Owner.GetScope()).Context().GetTotalBytes();
					return now > threshold;
				}
			}
		}

        public sealed class TileObjectVisibilityFilter : ObjectGuard
        {
            public TileObjectVisibilityFilter(BehaviourNode owner, string path, RuleNode<object> child) : base(new TileObjectVisibilityCheck { Owner = owner, Path = path }.Matches, child) { }
            private sealed class TileObjectVisibilityCheck
            {
                public BehaviourNode Owner;

                public string Path;

                public bool Matches(object value)
                {
                    ValueStore<QuantifiedNode, ButterflyBody> store = this.Owner.GetScope().Context();
                    // When the target has no body in the store, the filter returns false instead
                    // of throwing.
                    if (store.Contains(this.Owner.GetTarget()))
                    {
                        LifeViewMonoBehaviour.TileObjectDisplayObjectBase tileObjectDisplayObjectBase = store.Fetch(this.Owner.GetTarget()) as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
                        // Passes when FindChildrenByTag(Path) finds at least one child. The
                        // fetched body is expected to be a TileObjectDisplayObjectBase.
                        return 0 < Enumerables.Count<Transform>(tileObjectDisplayObjectBase.FindChildrenByTag(this.Path));
                    }
                    return false;
                }
            }
        }

        public sealed class ClearTileAction : ObjectActionRule
        {
            public ClearTileAction(BehaviourNode owner) : base(new ClearTileHandler { Owner = owner }.Execute) { }
            private sealed class ClearTileHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// Dispatches a UnitHolderX carrying only the target.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new UnitHolderX
                    {
                        unit = this.Owner.GetTarget()
                    });
                }
            }
        }

        public sealed partial class NotifyNamedTileAction : ObjectActionRule
        {
            public NotifyNamedTileAction(BehaviourNode owner, string title, string body) : base(new NotifyNamedTileHandler { Owner = owner, Title = title, Body = body }.Execute) { }
            private sealed class NotifyNamedTileHandler
            {
                public BehaviourNode Owner;

                public string Title;

                public string Body;

                public void Execute(object value)
                {
                    // The press animation runs before the dispatch. In the request, Title goes
                    // into RequestData.Id and Body goes into RequestData.Title, so callers pass
                    // the title key first and the body key second.
                    BehaviourNode.PlayPressAnimation(this.Owner);
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new RequestData
                    {
                        Id = this.Title, 
                        Mode = this.Owner.GetTarget(), 
                        Title = this.Body
                    });
                }
            }
        }

		public sealed class ResetTileAction : ObjectActionRule
		{
			public ResetTileAction(BehaviourNode owner) : base(new ResetTileHandler { Owner = owner }.Execute) { }
			private sealed class ResetTileHandler
			{
				public BehaviourNode Owner;

				public void Execute(object value)
				{
					// Plays only the press bounce, with no message dispatched.
					BehaviourNode.PlayPressAnimation(this.Owner);
				}
			}
		}

		public sealed partial class ScaleDownTileAction : ObjectActionRule
		{
			public ScaleDownTileAction(BehaviourNode owner) : base(new ScaleDownTileHandler { Owner = owner }.Execute) { }
			private sealed class ScaleDownTileHandler
			{
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    ValueStore<QuantifiedNode, ButterflyBody> store = this.Owner.GetScope().Context();
                    var body = store.Fetch(this.Owner.GetTarget());
                    var pos = body.GetTransform().localScale;
                    // A deeper version of PlayPressAnimation: it scales by 0.9 instead of 0.95.
                    // Example: a scale of 2 drops to 1.8 and tweens back to 2 over 0.2 seconds.
                    body.GetTransform().localScale = body.GetTransform().localScale * 0.9f;
                    var tween = TweenScale.Begin(body.GetTransform().gameObject, 0.2f, pos);
                    // With an end in-tangent of −15, the curve −16t³ + 16t² + t peaks near 3.05
                    // around t ≈ 0.70 before reaching 1, which gives a much stronger overshoot
                    // than the press animation.
                    tween.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, -15, 0));
                }
			}
		}

        public sealed class SendTileDataAction : ObjectActionRule
        {
            public SendTileDataAction(BehaviourNode owner, string titleKey, string messageKey, string dataKeyA, string dataKeyB) : base(new SendTileDataHandler { Owner = owner, TitleKey = titleKey, MessageKey = messageKey, DataKeyA = dataKeyA, DataKeyB = dataKeyB }.Execute) { }
            private sealed class SendTileDataHandler
            {
                public BehaviourNode Owner;

                public string TitleKey;

                public string MessageKey;

                public string DataKeyA;

                public string DataKeyB;

                public void Execute(object value)
                {
                    // Starts from an empty bag. It then stores DataKeyA and DataKeyB, each
                    // localized through the scope's Cache(), under FirstDataKey and SecondDataKey.
                    PropertyBag data = new PropertyBag(new PropertyBag[0]);
                    data.SetValue(Messages2.FirstDataKey(), ((TrackerBase)this.Owner.GetScope()).Cache().Localize(this.DataKeyA));
                    data.SetValue(Messages2.SecondDataKey(), ((TrackerBase)this.Owner.GetScope()).Cache().Localize(this.DataKeyB));
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new RequestData
                    {
                        Id = this.TitleKey, 
                        Mode = this.Owner.GetTarget(), 
                        Title = this.MessageKey, 
                        Content = data
                    });
                }
            }
        }

        public sealed class SendGameEventAction : ObjectActionRule
        {
            public SendGameEventAction(BehaviourNode owner, ButtonAction resource) : base(new SendGameEventHandler { Owner = owner, Resource = resource }.Execute) { }
            private sealed class SendGameEventHandler
            {
                public BehaviourNode Owner;

                public ButtonAction Resource;

                /// <summary>
                /// Dispatches through the dispatcher resolved from the scope, cast to
                /// ServiceLocator&lt;TrackerBase&gt;, rather than through GetView. The message
                /// pairs the target with the configured Resource.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)((ServiceLocator<TrackerBase>)this.Owner.GetScope()).Resolve()).Dispatch(new UnitPartHolder
                    {
                        unit = this.Owner.GetTarget(), 
                        part = this.Resource
                    });
                }
            }
        }

        public sealed partial class ShowEffectAction : ObjectActionRule
        {
            public ShowEffectAction(BehaviourNode owner, string effectName, ClientConfig offset) : base(new ShowEffectHandler { Owner = owner, EffectName = effectName, Offset = offset }.Execute) { }
            private sealed class ShowEffectHandler
            {
                public BehaviourNode Owner;

                public string EffectName;

                public ClientConfig Offset;

                /// <summary>
                /// Places the named effect at the target with Offset. The data set exposes the
                /// target and the scope to the receiver under the two Messages2 data keys.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new PlaceDataMessage
                    {
                        Location = this.Owner.GetTarget(), 
                        Title = this.EffectName, 
                        Offset = this.Offset, 
                        DataSet = new ViewCustomDataSet
                        {
                            {
                                Messages2.TargetDataKey(), 
                                this.Owner.GetTarget()
                            }, 
                            {
                                Messages2.ScopeDataKey(),
                                this.Owner.GetScope()
                            }
                        }
                    });
                }
            }
        }

        public sealed partial class FormatTileNameAction : ObjectActionRule
        {
            public FormatTileNameAction(BehaviourNode owner, ClientConfig offset) : base(new FormatTileNameHandler { Owner = owner, Offset = offset }.Execute) { }
            private sealed class FormatTileNameHandler
            {
                public BehaviourNode Owner;

                public ClientConfig Offset;

                private static Func<MappedEntry, bool> NamedEntryCache;

                public void Execute(object value)
                {
                    // Uses the same entry source as TileNameFilter: the parent's owners, narrowed
                    // to the scope store.
                    IEnumerable<MappedEntry> entries = ScopeExtensions.FilterByScope(((TimedNode)this.Owner.GetTarget()).GetParent().GetOwner(), ((TrackerBase)this.Owner.GetScope()).Context());
                    if (FormatTileNameHandler.NamedEntryCache == null)
                    {
                        FormatTileNameHandler.NamedEntryCache = new Func<MappedEntry, bool>(FormatTileNameHandler.HasDisplayName);
                    }
                    MappedEntry entry = Enumerables.FirstOrDefault<MappedEntry>(entries, FormatTileNameHandler.NamedEntryCache);
                    // Only the first entry with a non-empty display name is used. When there is
                    // none, nothing is dispatched.
                    if (null != (ModelEntity)entry)
                    {
                        ((Dispatcher)this.Owner.GetView()).Dispatch(new PlaceDataMessage
                        {
                            Location = this.Owner.GetTarget(), 
                            Title = string.Format(Messages2.TileNameFormat(), entry.GetParent().DisplayName), 
                            Offset = this.Offset
                        });
                    }
                }

                private static bool HasDisplayName(MappedEntry entry)
                {
                    // Entries whose parent DisplayName is null or empty are skipped.
                    return !string.IsNullOrEmpty(entry.GetParent().DisplayName);
                }
            }
        }

        public sealed partial class ShowNotificationAction : ObjectActionRule
        {
            public ShowNotificationAction(BehaviourNode owner) : base(new ShowNotificationHandler { Owner = owner }.Execute) { }
            private sealed class ShowNotificationHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// Dispatches a PageRequestMessage for the target. BuildingPlacementBehaviour and
                /// both overlay builders list it last, after their state-specific effects.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new PageRequestMessage
                    {
                        Location = this.Owner.GetTarget()
                    });
                }
            }
        }

        public sealed partial class ShowPositionedMessageAction : ObjectActionRule
        {
            public ShowPositionedMessageAction(BehaviourNode owner, string text, ClientConfig position, ClientConfig fallbackOffset) : base(new ShowPositionedMessageHandler { Owner = owner, Text = text, Position = position, FallbackOffset = fallbackOffset }.Execute) { }
            private sealed class ShowPositionedMessageHandler
            {
                public BehaviourNode Owner;

                public string Text;

                public ClientConfig Position;

                public ClientConfig FallbackOffset;

                /// <summary>
                /// Text is sent as the prefab path, and Position and FallbackOffset go into
                /// Position and Offset unchanged.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new ViewAttachRequest
                    {
                        TargetKind = this.Owner.GetTarget(), 
                        PrefabPath = this.Text, 
                        Position = this.Position, 
                        Offset = this.FallbackOffset
                    });
                }
            }
        }

        public sealed class ShowCellValueAction : ObjectActionRule
        {
            public ShowCellValueAction(BehaviourNode owner, string text) : base(new ShowCellValueHandler { Owner = owner, Text = text }.Execute) { }
            private sealed class ShowCellValueHandler
            {
                public BehaviourNode Owner;

                public string Text;

                public void Execute(object value)
                {
                    TargetedEvent targetedEvent = value as TargetedEvent;
                    // The position comes from the event payload, so the value must be a
                    // TargetedEvent carrying a boxed ClientConfig. The offset is fixed to
                    // DirectionOffsets.DownBack.
                    ClientConfig position = (ClientConfig)targetedEvent.GetPayload();
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new ViewAttachRequest
                    {
                        TargetKind = this.Owner.GetTarget(),
                        PrefabPath = this.Text,
                        Position = position,
                        Offset = DirectionOffsets.DownBack
                    });
                }
            }
        }

        public sealed partial class ShowRequirementAction : ObjectActionRule
        {
            public ShowRequirementAction(BehaviourNode owner) : base(new ShowRequirementHandler { Owner = owner }.Execute) { }
            private sealed class ShowRequirementHandler
            {
                public BehaviourNode Owner;

                /// <summary>
                /// Dispatches a ViewRemoveRequest for the target. EntityPopupBehaviour runs it for
                /// PassiveEvent values.
                /// </summary>
                public void Execute(object value)
                {
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new ViewRemoveRequest
                    {
                        ViewKind = this.Owner.GetTarget()
                    });
                }
            }
        }

        public sealed partial class SetLayerAction : ObjectActionRule
        {
            public SetLayerAction(BehaviourNode owner, string layerName, bool includeChildren) : base(new SetLayerHandler { Owner = owner, LayerName = layerName, IncludeChildren = includeChildren }.Execute) { }
            private sealed class SetLayerHandler
            {
                public BehaviourNode Owner;

                public string LayerName;

                public bool IncludeChildren;

                public void Execute(object value)
                {
                    ValueStore<QuantifiedNode, ButterflyBody> store = this.Owner.GetScope().Context();
                    // Does nothing when the target has no body in the store.
                    if (store.Contains(this.Owner.GetTarget()))
                    {
                        ButterflyBody body = store.Fetch(this.Owner.GetTarget());
                        // LayerMask.NameToLayer returns −1 for an unknown layer name, and that
                        // value is passed on as it is. IncludeChildren is forwarded to the helper.
                        UnityGameObjectHelper.SetLayerActiveRecursively(body.GetTransform().gameObject, LayerMask.NameToLayer(this.LayerName), this.IncludeChildren);
                    }
                }
            }
        }

        public sealed partial class SetChildrenActiveAction : ObjectActionRule
        {
            public SetChildrenActiveAction(BehaviourNode owner, string childName, bool active) : base(new SetChildrenActiveHandler { Owner = owner, ChildName = childName, Active = active }.Execute) { }
            private sealed class SetChildrenActiveHandler
            {
                public BehaviourNode Owner;

                public string ChildName;

                public bool Active;

                public void Execute(object value)
                {
                    ValueStore<QuantifiedNode, ButterflyBody> store = this.Owner.GetScope().Context();
                    // Does nothing when the target has no body in the store. The body is expected
                    // to be a TileObjectDisplayObjectBase.
                    if (store.Contains(this.Owner.GetTarget()))
                    {
                        LifeViewMonoBehaviour.TileObjectDisplayObjectBase tileObjectDisplayObjectBase = store.Fetch(this.Owner.GetTarget()) as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
                        // Every child that matches the tag is switched. If none match, nothing
                        // changes.
                        foreach (Transform current in tileObjectDisplayObjectBase.FindChildrenByTag(this.ChildName))
                        {
                            current.gameObject.SetActive(this.Active);
                        }
                    }
                }
            }
        }

        public sealed class SetChildrenActiveRecursiveAction : ObjectActionRule
        {
            public SetChildrenActiveRecursiveAction(BehaviourNode owner, bool active) : base(new SetChildrenActiveRecursiveHandler { Owner = owner, Active = active }.Execute) { }
            private sealed class SetChildrenActiveRecursiveHandler
            {
                public BehaviourNode Owner;

                public bool Active;

                public void Execute(object value)
                {
                    ValueStore<QuantifiedNode, ButterflyBody> store = this.Owner.GetScope().Context();
                    if (store.Contains(this.Owner.GetTarget()))
                    {
                        LifeViewMonoBehaviour.TileObjectDisplayObjectBase tileObjectDisplayObjectBase = store.Fetch(this.Owner.GetTarget()) as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
                        // Toggles only the immediate children of the body's transform.
                        // Grandchildren keep their own active flags, although in Unity they follow
                        // their parent's state in the hierarchy.
                        for (int index = 0; index < tileObjectDisplayObjectBase.transform.childCount; index++)
                        {
                            tileObjectDisplayObjectBase.transform.GetChild(index).gameObject.SetActive(this.Active);
                        }
                    }
                }
            }
        }
        
        public sealed class RequestProductionAction : ObjectActionRule
        {
            public RequestProductionAction(BehaviourNode owner, ShortcutKey itemType) : base(new RequestProductionHandler { Owner = owner, ItemType = itemType }.Execute) { }
            private sealed class RequestProductionHandler
            {
            	public BehaviourNode Owner;
                public ShortcutKey ItemType;
                public void Execute(object value)
                {
                	// Takes the footprint's items of ItemType. If that list is empty, no request
                	// is sent.
                	IList<Component2> items = ((RequirementNode)this.Owner.GetTarget().GetFootprint()).GetItemsForFamily(this.ItemType);
                	if (items.Count == 0)
                	{
                		return;
                	}
                	// The target is sent both as State and as the only entry of Tags.
                	this.Owner.GetController().Execute(new BatchItemRequest
                	{
                		Items = items,
                		State = this.Owner.GetTarget(),
                		Tags = new MapItem[]
                		{
                			this.Owner.GetTarget()
                		}
                	});
                }
            }
        }

        public sealed class CheckDeliveryAction : ObjectActionRule
        {
            public CheckDeliveryAction(BehaviourNode owner) : base(new CheckDeliveryHandler { Owner = owner }.Execute) { }
            private sealed class CheckDeliveryHandler
            {
                public BehaviourNode Owner;

                private static Func<Unit, bool> DeliveredFilterCache;

                public void Execute(object value)
                {
                    // The value must be a ComponentMessage holding an ItemBatchMessage.
                    ItemBatchMessage message = (value as ComponentMessage).component as ItemBatchMessage;
                    ICollection<Unit> items = message.items;
                    if (CheckDeliveryHandler.DeliveredFilterCache == null)
                    {
                        CheckDeliveryHandler.DeliveredFilterCache = new Func<Unit, bool>(CheckDeliveryHandler.IsDelivered);
                    }
                    // Only the first unit whose parent is EffectTable.Delivered is considered, and
                    // any later delivered units are ignored. If there is none, no request is sent.
                    Unit unit = Enumerables.FirstOrDefault<Unit>(items, CheckDeliveryHandler.DeliveredFilterCache);
                    if (null != (Sessions.MessageBase)unit)
                    {
                        ShortcutKey category = ((ModelEntity)unit.GetBonus()).Category;
                        // A delivered unit whose bonus Category is anything other than Resource
                        // ends the handler here.
                        if (category != ShortcutKey.Resource)
                        {
                            return;
                        }
                        // Sends a PlaceRequest that moves the unit into the TrackedItems root
                        // obtained from the presenter, naming the target as the place.
                        this.Owner.GetController().Execute(new PlaceRequest
                        {
                            source = unit,
                            location = this.Owner.GetPresenter().Get<TrackedItems>().Root(),
                            target = this.Owner.GetTarget()
                        });
                    }
                }

                private static bool IsDelivered(Unit unit)
                {
                    return EffectTable.Delivered == unit.GetParent();
                }
            }
        }

        public sealed class ShowResultAction : ObjectActionRule
        {
            public ShowResultAction(BehaviourNode owner, string titleKey, string messageKey) : base(new ShowResultHandler { Owner = owner, TitleKey = titleKey, MessageKey = messageKey }.Execute) { }
            private sealed class ShowResultHandler
            {
                public BehaviourNode Owner;
                public string TitleKey;
                public string MessageKey;
                public void Execute(object value)
                {
                    // The widget gets the first unit of the batch, or the default when the batch
                    // is empty. The request's argument array holds a List copy of all the units.
                    ItemBatchMessage map = ((value as ComponentMessage).component as ItemBatchMessage);
                    ((Dispatcher)this.Owner.GetView()).Dispatch(new SceneRequest(new ItemListWidget(Owner.GetTarget(), Owner.GetScope(),
                                                        TitleKey, MessageKey, 
                                                        Enumerables.FirstOrDefault<Unit>(map.items), null), 
                                                  Owner.GetTarget(), new object[]
                    {
                        Enumerables.ToList<Unit>(map.items)
                    }));
                }
            }
        }

        public sealed class BuildingPlacementBehaviour : ObjectFilter
        {
            /// <summary>
            /// For Kx or Ky events, shows one state icon per tile state. The Basic, Working and
            /// Completed icons sit at y −1.2, and the Upgrading, Reserved and Idle icons sit at
            /// −1.4. The unfiltered ShowNotificationAction is listed last.
            /// </summary>
            public BuildingPlacementBehaviour(BehaviourNode owner) : base(new PredicateSet.KxOrKyFilter(new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Upgrading, new BehaviourNode.ShowEffectAction(owner, Messages2.UpgradingIcon(), new ClientConfig(0f, -1.4f, 0f))),
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Reserved, new BehaviourNode.ShowEffectAction(owner, Messages2.ReservedIcon(), new ClientConfig(0f, -1.4f, 0f))),
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.ShowEffectAction(owner, Messages2.ConstructingIcon(), new ClientConfig(0f, -1.2f, 0f))),
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Idle, new BehaviourNode.ShowEffectAction(owner, Messages2.IdleIcon(), new ClientConfig(0f, -1.4f, 0f))),
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Working, new BehaviourNode.ShowEffectAction(owner, Messages2.WorkingIcon(), new ClientConfig(0f, -1.2f, 0f))),
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Completed, new BehaviourNode.ShowEffectAction(owner, Messages2.CompletedIcon(), new ClientConfig(0f, -1.2f, 0f))),
                new BehaviourNode.ShowNotificationAction(owner)
            })))
            {
            }
        }

        public sealed class ConstructionOverlayBehaviour : ObjectFilter
        {
            /// <summary>
            /// Handles Select events only. iconPath replaces only the Basic-state icon, and every
            /// other state uses a fixed Messages2 icon.
            /// </summary>
            public ConstructionOverlayBehaviour(BehaviourNode owner, string iconPath = "Sprites/icon_constructing01") : base(new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Select, new ConstructionOverlayLayout(owner, iconPath, null))
            }))
            {
            }

            private class ConstructionOverlayLayout : ObjectSelector
            {
                /// <summary>
                /// A Producing tile gets a special icon only when its scoped entries include
                /// SpecialNameA. An Upgrading tile tries SpecialNameB, A and C in that order, then
                /// falls back to FormatTileNameAction at y −1.2. The page request is listed last at
                /// the top level.
                /// </summary>
                public ConstructionOverlayLayout(BehaviourNode owner, string iconPath, object[] extra) : base(new RuleNode<object>[]
                {
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.ShowEffectAction(owner, iconPath, new ClientConfig(0f, -1.2f, 0f))),
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Idle, new BehaviourNode.ShowEffectAction(owner, Messages2.IdleIcon(), new ClientConfig(0f, -1.4f, 0f))), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Working, new BehaviourNode.ShowEffectAction(owner, Messages2.WorkingIcon(), new ClientConfig(0f, -1.2f, 0f))),
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Completed, new BehaviourNode.ShowEffectAction(owner, Messages2.CompletedIcon(), new ClientConfig(0f, -1.2f, 0f))), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Producing, new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.TileNameFilter(owner, Messages2.SpecialNameA(), new BehaviourNode.ShowEffectAction(owner, Messages2.ProducingSpecialIcon(), new ClientConfig(0f, -1.4f, 0f)))
                    })), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Upgrading, new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.TileNameFilter(owner, Messages2.SpecialNameB(), new BehaviourNode.ShowEffectAction(owner, Messages2.UpgradingSpecialIconB(), new ClientConfig(0f, -1.4f, 0f))), 
                        new BehaviourNode.TileNameFilter(owner, Messages2.SpecialNameA(), new BehaviourNode.ShowEffectAction(owner, Messages2.UpgradingSpecialIconA(), new ClientConfig(0f, -1.4f, 0f))), 
                        new BehaviourNode.TileNameFilter(owner, Messages2.SpecialNameC(), new BehaviourNode.ShowEffectAction(owner, Messages2.UpgradingSpecialIconC(), new ClientConfig(0f, -1.4f, 0f))), 
                        new BehaviourNode.FormatTileNameAction(owner, new ClientConfig(0f, -1.2f, 0f))
                    })), 
                    new BehaviourNode.ShowNotificationAction(owner)
                }) { }
            }
        }

        public sealed class ProductionBehaviour : ObjectFilter
        {
            /// <summary>
            /// Uses two separate ProductionOverlayBuilder instances, one for Select events and one
            /// for KxItem events, so the two branches share no node objects.
            /// </summary>
            public ProductionBehaviour(BehaviourNode owner) : base(new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Select, new ProductionOverlayBuilder(owner, null)), 
                new PredicateSet.KxItemFilter(new ProductionOverlayBuilder(owner, null))
            }))
            {
            }
        }

        private class ProductionOverlayBuilder : ObjectSelector
        {
            /// <summary>
            /// Reserved and Completed tiles get icons, at −1.4 and −1.2 respectively. Every other
            /// state reaches only the final page request.
            /// </summary>
            public ProductionOverlayBuilder(BehaviourNode owner, object[] extra) : base(new RuleNode<object>[]
            {
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Reserved, new BehaviourNode.ShowEffectAction(owner, Messages2.ReservedProductionIcon(), new ClientConfig(0f, -1.4f, 0f))),
                new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Completed, new BehaviourNode.ShowEffectAction(owner, Messages2.CompletedIcon(), new ClientConfig(0f, -1.2f, 0f))), 
                new BehaviourNode.ShowNotificationAction(owner)
            })
            {
            }
        }

        public sealed class PopupInfoProductionBehaviour : ObjectGuard
        {
            /// <summary>
            /// Guarded to Ready or Producing tiles on Tap. A Ready tile opens the info popup with
            /// popupName as its body. A Producing tile sends a StartEvent BasicRequest and then
            /// sets the code.
            /// </summary>
            public PopupInfoProductionBehaviour(string code, BehaviourNode owner, string popupName = "popup_info_production") : base(new BehaviourNode.ProductionStateFilter(owner, new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Ready, new BehaviourNode.NotifyNamedTileAction(owner, Messages2.InfoTitle(), popupName)), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Producing, new ObjectSequence(new RuleNode<object>[]
                    {
                        new BehaviourNode.ClosePopupAction(owner), 
                        new PredicateSet.SetCodeHandler(code, owner)
                    }))
                })) 
            })))
            {
            }
        }

        public sealed class PopupInfoBehaviour : ObjectGuard
        {
            /// <summary>
            /// Same guard as PopupInfoProductionBehaviour, but both Ready and Producing tiles open
            /// the info popup with popupName.
            /// </summary>
            public PopupInfoBehaviour(string code, BehaviourNode owner, string popupName = "popup_info_production") : base(new BehaviourNode.ProductionStateFilter(owner, new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Ready, new BehaviourNode.NotifyNamedTileAction(owner, Messages2.InfoTitle(), popupName)), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Producing, new BehaviourNode.NotifyNamedTileAction(owner, Messages2.InfoTitle(), popupName))
                })) 
            })))
            {
            }
        }

        public sealed class PopupInfoWithDataBehaviour : ObjectGuard
        {
            /// <summary>
            /// Only Ready tiles on Tap are handled. Once ElapsedTimeFilter passes, it sends the
            /// StartEvent request and sets the code; the plain info popup is listed after that
            /// entry.
            /// </summary>
            public PopupInfoWithDataBehaviour(string code, BehaviourNode owner, string popupName = "popup_info_production") : base(new BehaviourNode.ProductionStateFilter(owner, new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Ready, new ObjectSelector(new RuleNode<object>[]
                    {
                        new BehaviourNode.ElapsedTimeFilter(owner, new ObjectSequence(new RuleNode<object>[]
                        {
                            new BehaviourNode.ClosePopupAction(owner), 
                            new PredicateSet.SetCodeHandler(code, owner)
                        })), 
                        new BehaviourNode.NotifyNamedTileAction(owner, Messages2.InfoTitle(), popupName)
                    }))
                })) 
            })))
            {
            }
        }

        public sealed class PopupInfoSimpleBehaviour : ObjectGuard
        {
            /// <summary>
            /// Guarded by ProducingStateFilter, which tests for Upgrading. On Tap it sends the
            /// StartEvent request and then sets the code.
            /// </summary>
            public PopupInfoSimpleBehaviour(string code, BehaviourNode owner) : base(new BehaviourNode.ProducingStateFilter(owner, new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Tap, new ObjectSequence(new RuleNode<object>[]
                {
                    new BehaviourNode.ClosePopupAction(owner), 
                    new PredicateSet.SetCodeHandler(code, owner)
                }))
            })))
            {
            }
        }

        public sealed partial class ProductionStateFilter : ObjectGuard
        {
            public ProductionStateFilter(BehaviourNode owner, RuleNode<object> child) : base(new ProductionStateMatcher { Owner = owner }.Matches, child) { }
            private sealed class ProductionStateMatcher
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // Passes for Ready or Producing tiles, and fails for every other state.
                    return ErrorCode.Ready == this.Owner.GetTarget().GetNode() || ErrorCode.Producing == this.Owner.GetTarget().GetNode();
                }
            }
        }

        public sealed partial class ProducingStateFilter : ObjectPredicateRule
        {
            public ProducingStateFilter(BehaviourNode owner, RuleNode<object> child) : base(new ProducingStateMatcher { Owner = owner }.Matches, child) { }
            private sealed class ProducingStateMatcher
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // Passes only when the tile's state is ErrorCode.Upgrading.
                    return ErrorCode.Upgrading == this.Owner.GetTarget().GetNode();
                }
            }
        }

        public sealed partial class ClosePopupAction : ObjectActionRule
        {
            public ClosePopupAction(BehaviourNode owner) : base(new ClosePopupHandler { Owner = owner }.Execute) { }
            private sealed class ClosePopupHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    // Sends a BasicRequest carrying a new StartEvent for the target.
                    // OpenBuildingPanelAction sends the identical request.
                    this.Owner.GetController().Execute(new BasicRequest
                    {
                        Source = this.Owner.GetTarget(),
                        Context = new StartEvent()
                    });
                }
            }
        }

        public sealed class EntityPopupBehaviour : ObjectGuard
        {
            /// <summary>
            /// Runs ShowRequirementAction for PassiveEvent values, which dispatches a
            /// ViewRemoveRequest for the target.
            /// </summary>
            public EntityPopupBehaviour(BehaviourNode owner) : base(new BehaviourNode.EntityPopupTypeFilter(new BehaviourNode.ShowRequirementAction(owner)))
            {
            }
        }

        public sealed partial class EntityPopupTypeFilter : ObjectGuard
        {
            public EntityPopupTypeFilter(RuleNode<object> child) : base(IsPassiveEvent, child) { }
            private static Func<object, bool> PassiveCheckCache;

            private static bool IsPassiveEvent(object value)
            {
                // Passes for any PassiveEvent instance. Null fails.
                return value != null && value as PassiveEvent != null;
            }
        }

        public sealed class StateCheckBehaviour : ObjectGuard
        {
            /// <summary>
            /// Built with the IsIdle test and a null child, so only the test is handed to the guard
            /// base.
            /// </summary>
            public StateCheckBehaviour(BehaviourNode owner) : base(new StateCheckHandler { Owner = owner }.IsIdle, null) { }
            private sealed class StateCheckHandler
            {
                public BehaviourNode Owner;

                public bool IsIdle(object value)
                {
                    return ErrorCode.Idle == this.Owner.GetTarget().GetNode();
                }

                public bool IsWorking(object value)
                {
                    return ErrorCode.Working == this.Owner.GetTarget().GetNode();
                }
            }
        }

        public sealed class StateIsBuildingFilter : ObjectPredicateRule
        {
            public StateIsBuildingFilter(BehaviourNode owner, RuleNode<object> child) : base(new StateIsBuildingMatcher { Owner = owner }.Matches, child) { }
            private sealed class StateIsBuildingMatcher
            {
                public BehaviourNode Owner;

                public bool Matches(object value)
                {
                    // Passes only when the tile's state is ErrorCode.Idle.
                    return ErrorCode.Idle == this.Owner.GetTarget().GetNode();
                }
            }
        }

        public sealed class OpenBuildingPanelAction : ObjectActionRule
        {
            public OpenBuildingPanelAction(BehaviourNode owner) : base(new OpenBuildingPanelHandler { Owner = owner }.Execute) { }
            private sealed class OpenBuildingPanelHandler
            {
                public BehaviourNode Owner;

                public void Execute(object value)
                {
                    this.Owner.GetController().Execute(new BasicRequest
                    {
                        Source = this.Owner.GetTarget(),
                        Context = new StartEvent()
                    });
                }
            }
        }

        public sealed class DeliveryQueueBehaviour : ObjectFilter
        {
            /// <summary>
            /// For Menu events, tiles that are neither Upgrading nor Producing reach only a
            /// NoOpHandler.
            /// </summary>
            public DeliveryQueueBehaviour(BehaviourNode owner, string name) : base(new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.ActionTypeFilter(SlotKind.Menu, new ObjectSelector(new RuleNode<object>[] 
                {
                    new BehaviourNode.BuildingTypeExcludeFilter(owner, new ErrorCode[]
                    {
                        ErrorCode.Upgrading, 
                        ErrorCode.Producing
                    }, new PredicateSet.NoOpHandler())
                }))
            }))
            {
            }
        }

        public sealed class MainRootBehaviour : ObjectFilter
        {
            /// <summary>
            /// For Select TargetedEvents, Ready or Producing tiles switch the highlight layer on.
            /// Basic tiles set the layer on or off depending on whether Describe() is non-null,
            /// then set CollectCode if the tile has path nodes and OpenCode otherwise. An
            /// unfiltered last entry switches the layer off. The KxItem branch makes the same layer
            /// choices but sets no code.
            /// </summary>
            public MainRootBehaviour(BehaviourNode owner) : base(new ObjectSelector(new RuleNode<object>[]
            {
                new BehaviourNode.TypeCheckFilter(new BehaviourNode.ActionTypeFilter(SlotKind.Select, new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.ProductionStateFilter(owner, new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), true)), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new ObjectSequence(new RuleNode<object>[]
                    {
                        new BehaviourNode.TileFilterSelector(owner, new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), true), new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), false)), 
                        new ObjectSelector(new RuleNode<object>[]
                        {
                            new BehaviourNode.ItemCountPositiveCheck(owner, new PredicateSet.SetCodeHandler(Messages2.CollectCode(), owner)), 
                            new PredicateSet.SetCodeHandler(Messages2.OpenCode(), owner)
                        }) 
                    })), 
                    new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), false)
                }))), 
                new PredicateSet.KxItemFilter(new ObjectSelector(new RuleNode<object>[]
                {
                    new BehaviourNode.ProductionStateFilter(owner, new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), true)), 
                    new BehaviourNode.BuildingTypeIsFilter(owner, ErrorCode.Basic, new BehaviourNode.TileFilterSelector(owner, new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), true), new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), false))), 
                    new BehaviourNode.SetLayerAction(owner, Messages2.HighlightLayerName(), false)
                }))
            }))
            {
            }
        }
    }
}
