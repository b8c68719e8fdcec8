/*
 * Handles events from registered widgets in a tutorial scene and turns them into dispatched
 * messages and batch insert requests. Each event is matched to its HandlerEntry through the
 * sender, and the entry's args and State travel with the outgoing messages. Select events report
 * the named button slot, and Command events either insert a named item or claim a target. All
 * other sources are forwarded as an EventPayload. Except for the navigate-stay case, the sender is
 * unregistered after handling.
 */
using Algorithms;
using App.Actions;
using App.Scenes;
using Configuration;
using Core;
using Game2;
using Handlers;
using Hud;
using Logging;
using Messages;
using Models;
using Sessions;
using AnimationData;

namespace TutorialSteps
{
    public sealed class ScreenActionHandler : SceneRequestHandler
    {
        public ScreenActionHandler() : base(Text2.Messages2.HandlerName())
        {
        }

        protected override void OnEvent(object sender, PayloadEventArgs e)
        {
            // The sender must be a widget registered in subscriptions; its entry supplies args and
            // State for every message below.
            HandlerEntry entry = this.subscriptions[sender as WidgetBase];
            if (ButtonAction.Select == e.GetSource())
            {
                // First Button-category slot whose DisplayName equals the label. It is null when
                // none matches, and it is still dispatched.
                Slot slot = Enumerables.FirstOrDefault<Slot>(((TrackerBase)this.GetName()).Store().Section11().GetItem(), item => ((ModelEntity)item).Category == ShortcutKey.Button && item.DisplayName.Equals(e.GetLabel()));
                ((Dispatcher)((Context<SceneRequestHandler>)this).GetContext()).Dispatch(new RewardUpdateMessage { Kind = e.GetSource(), Reward = slot, Arguments = new object[] { e.GetPayload() } });
            }
            else if (ButtonAction.Command == e.GetSource())
            {
                string label = e.GetLabel();
                if (label == Text2.Messages2.ClaimAction())
                {
                    ((Dispatcher)((Context<SceneRequestHandler>)this).GetContext()).Dispatch(new EventPayload { Category = ButtonAction.Confirm, Parameters = entry.args, Value = entry.State });
                    // After confirming, the claim becomes a Select: the target node found by
                    // display name is the payload of a nested call.
                    LinkedNode target = Enumerables.FirstOrDefault<LinkedNode>(((TrackerBase)this.GetName()).Store().Section5().GetItem(), node => ((RequirementNode)node).DisplayName == Text2.Messages2.TargetNodeName());
                    // The nested call runs the Select branch with SelectLabel, so it reports the
                    // slot named by that label with the target as its argument, and it unregisters
                    // the sender.
                    this.OnEvent(sender, new PayloadEventArgs(ButtonAction.Select, Text2.Messages2.SelectLabel(), target));
                }
                else if (label == Text2.Messages2.InsertPrimaryAction())
                {
                    // Looks up the tag whose parent node has the primary item name.
                    PrimaryItem primary = Enumerables.FirstOrDefault<PrimaryItem>(((TrackerBase)this.GetName()).Context().Tags(), item => ((RequirementNode)item.GetParent()).DisplayName == Text2.Messages2.PrimaryItemName());
                    ((Context<SceneRequestHandler>)this).GetTransform().Send(new BatchRequest { kind = BatchRequest.OperationKind.Insert, nodes = new QuantifiedNode[] { primary } });
                    ((Dispatcher)((Context<SceneRequestHandler>)this).GetContext()).Dispatch(new RewardUpdateMessage { Kind = ButtonAction.Confirm, Reward = entry.State as Slot, Arguments = entry.args, Result = entry.State });
                }
                else if (label == Text2.Messages2.InsertOptionalAction())
                {
                    PrimaryItem optional = Enumerables.FirstOrDefault<PrimaryItem>(((TrackerBase)this.GetName()).Context().Tags(), item => ((RequirementNode)item.GetParent()).DisplayName == Text2.Messages2.OptionalItemName());
                    // When no optional item exists, nothing is sent or dispatched, but the sender
                    // is still unregistered below.
                    if (optional != null)
                    {
                        ((Context<SceneRequestHandler>)this).GetTransform().Send(new BatchRequest { kind = BatchRequest.OperationKind.Insert, nodes = new QuantifiedNode[] { optional } });
                        ((Dispatcher)((Context<SceneRequestHandler>)this).GetContext()).Dispatch(new RewardUpdateMessage { Kind = ButtonAction.Confirm, Reward = entry.State as Slot, Arguments = entry.args, Result = entry.State });
                    }
                }
                else
                {
                    // Any other command label inserts the default item; this branch uses First
                    // where the other branches use FirstOrDefault.
                    PrimaryItem fallback = Enumerables.First<PrimaryItem>(((TrackerBase)this.GetName()).Context().Tags(), item => ((RequirementNode)item.GetParent()).DisplayName == Text2.Messages2.DefaultItemName());
                    ((Context<SceneRequestHandler>)this).GetTransform().Send(new BatchRequest { kind = BatchRequest.OperationKind.Insert, nodes = new QuantifiedNode[] { fallback } });
                    ((Dispatcher)((Context<SceneRequestHandler>)this).GetContext()).Dispatch(new RewardUpdateMessage { Kind = ButtonAction.Confirm, Reward = entry.State as Slot, Arguments = entry.args, Result = entry.State });
                }
            }
            else
            {
                ((Dispatcher)((Context<SceneRequestHandler>)this).GetContext()).Dispatch(new EventPayload { Category = e.GetSource(), Name = e.GetLabel(), Parameters = entry.args, Value = entry.State });
                // Navigate with the stay label is the only early return and leaves the widget
                // registered; string.Compare here is culture-sensitive and case-sensitive.
                if (ButtonAction.Navigate == e.GetSource() && string.Compare(e.GetLabel(), Text2.Messages2.StayLabel()) == 0)
                {
                    return;
                }
            }
            // Every other path unregisters the sender after its messages are dispatched.
            this.Unregister(sender as WidgetBase);
        }
    }
}
