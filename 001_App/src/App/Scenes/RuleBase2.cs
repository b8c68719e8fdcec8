namespace App.Scenes
{
    using System.Collections.Generic;
    using global::App.Threading;
    using global::Archive;
    using global::Behaviors;
    using global::Commands;
    using global::Game2;
    using global::Hud;
    using global::Models;
    using global::Nodes;
    using global::TutorialSteps;

    /// <summary>
    /// Base for the rule tree a PanelHost runs over its messages. Nested rules capture this object
    /// rather than the host, so they read GetTarget() at event time; SetTarget must run before the
    /// tree handles a message.
    /// </summary>
    public abstract class RuleBase2
    {
        private PanelHost target;

        public abstract RuleNode<object> BuildRules();

        public PanelHost GetTarget()
        {
            return this.target;
        }

        public void SetTarget(PanelHost value)
        {
            this.target = value;
        }

        /// <summary>
        /// Passes a ComponentMessage that carries a RequestData.
        /// </summary>
        internal sealed class ViewRequestFilter : ObjectGuard
        {
            public ViewRequestFilter(RuleNode<object> child)
                : base(message => message is ComponentMessage && (message as ComponentMessage).component is RequestData, child)
            {
            }
        }

        /// <summary>
        /// Passes an item batch whose context is this host itself, that is, one the host asked
        /// for.
        /// </summary>
        internal sealed class BatchOwnerFilter : ObjectGuard
        {
            public BatchOwnerFilter(RuleBase2 owner, RuleNode<object> child)
                : base(message => object.ReferenceEquals(((message as ComponentMessage).component as ItemBatchMessage).context, owner.GetTarget()), child)
            {
            }
        }

        /// <summary>
        /// Same identity check as BatchOwnerFilter, for an ItemWithTagMessage.
        /// </summary>
        internal sealed class TaggedOwnerFilter : ObjectGuard
        {
            public TaggedOwnerFilter(RuleBase2 owner, RuleNode<object> child)
                : base(message => object.ReferenceEquals(((message as ComponentMessage).component as ItemWithTagMessage).context, owner.GetTarget()), child)
            {
            }
        }

        /// <summary>
        /// Opens the view the RequestData names, with its title, node and content.
        /// </summary>
        internal sealed class OpenViewAction : ObjectActionRule
        {
            public OpenViewAction(RuleBase2 owner)
                : base(message =>
                {
                    RequestData request = (message as ComponentMessage).component as RequestData;
                    owner.GetTarget().CreateView(request.Id, request.Title, request.Mode, request.Content);
                })
            {
            }
        }

        internal sealed class StateChangeAction : ObjectActionRule
        {
            public StateChangeAction(RuleBase2 owner)
                : base(message =>
                {
                    StyleApplied applied = (message as ComponentMessage).component as StyleApplied;
                    owner.GetTarget().HandleStateChange(applied.Element, applied.Style);
                })
            {
            }
        }

        internal sealed class TopItemsAction : ObjectActionRule
        {
            public TopItemsAction(RuleBase2 owner)
                : base(message => owner.GetTarget().SetTopViewItems(((message as ComponentMessage).component as ItemBatchMessage).items))
            {
            }
        }

        internal sealed class TopItemAction : ObjectActionRule
        {
            public TopItemAction(RuleBase2 owner)
                : base(message => owner.GetTarget().SetTopViewItem(((message as ComponentMessage).component as ItemWithTagMessage).item))
            {
            }
        }

        /// <summary>
        /// A SpawnBatchEvent without targets: the top view gets an empty selection.
        /// </summary>
        internal sealed class EmptySelectionAction : ObjectActionRule
        {
            public EmptySelectionAction(RuleBase2 owner)
                : base(message => owner.GetTarget().SetTopViewItems(new Unit[0]))
            {
            }
        }

        /// <summary>
        /// Asks for units of the event's targets with this host as the batch context, so the
        /// reply comes back through BatchOwnerFilter to the top view.
        /// </summary>
        internal sealed class RequestItemsAction : ObjectActionRule
        {
            public RequestItemsAction(RuleBase2 owner)
                : base(message => ((App.Actions.Context<PanelHost>)owner.GetTarget()).GetTransform().Send(new BatchItemRequest
                {
                    Items = new List<Component2>((message as SpawnBatchEvent).GetTargets()),
                    State = owner.GetTarget()
                }))
            {
            }
        }

        /// <summary>
        /// A view's trade click: its payload is the button's unit, which is updated and then
        /// offered to start.
        /// </summary>
        internal sealed class ReloadItemAction : ObjectActionRule
        {
            public ReloadItemAction(RuleBase2 owner)
                : base(message => owner.GetTarget().ReloadItem((message as PayloadEventArgs).GetPayload() as Unit))
            {
            }
        }

        /// <summary>
        /// A view's speed-up click: its payload is the button's speed-up offer.
        /// </summary>
        internal sealed class SpeedUpAction : ObjectActionRule
        {
            public SpeedUpAction(RuleBase2 owner)
                : base(message => owner.GetTarget().SendItemMessage((message as PayloadEventArgs).GetPayload() as Unit))
            {
            }
        }

        /// <summary>
        /// A view's close click: closes the top view.
        /// </summary>
        internal sealed class CloseViewAction : ObjectActionRule
        {
            public CloseViewAction(RuleBase2 owner)
                : base(message => owner.GetTarget().Deactivate())
            {
            }
        }

        /// <summary>
        /// Passes a ChainedActorEvent whose unit's offer has the given category.
        /// </summary>
        internal sealed class ActorCategoryFilter : ObjectGuard
        {
            public ActorCategoryFilter(global::Core.ShortcutKey category, RuleNode<object> child)
                : base(message => ((global::Core.ModelEntity)(message as ChainedActorEvent).GetActor().GetBonus()).Category == category, child)
            {
            }
        }

        /// <summary>
        /// The event's unit (a Placement offer) replaces the host's object by its upgrade.
        /// </summary>
        internal sealed class UpgradeAction : ObjectActionRule
        {
            public UpgradeAction(RuleBase2 owner)
                : base(message => owner.GetTarget().ShowPopup((message as ChainedActorEvent).GetActor()))
            {
            }
        }

        /// <summary>
        /// The event's unit (a Connection offer) links the host's object.
        /// </summary>
        internal sealed class LinkAction : ObjectActionRule
        {
            public LinkAction(RuleBase2 owner)
                : base(message => owner.GetTarget().ShowSpecialPopup((message as ChainedActorEvent).GetActor()))
            {
            }
        }

        /// <summary>
        /// Shows the action dialog for the event's unit; closing it sends the event's parent
        /// context (a StartEvent or ProgressEvent) for the host's node.
        /// </summary>
        internal sealed class ActionDialogAction : ObjectActionRule
        {
            public ActionDialogAction(RuleBase2 owner)
                : base(message => owner.GetTarget().ShowActionDialog((message as ChainedActorEvent).GetActor(), (message as ChainedActorEvent).GetParent()))
            {
            }
        }
    }
}
