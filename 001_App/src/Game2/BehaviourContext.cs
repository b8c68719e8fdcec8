/*
 * Provides an abstract base for behaviour rules that holds a ViewController and a MoveCommand,
 * along with a set of reusable rule nodes built on them. Conditions pass a predicate and a child
 * node to ObjectGuard, and actions pass a callback to ObjectActionRule. Each predicate or callback
 * is a small helper object that keeps a reference to the context, not to its targets, so it reads
 * whatever targets are current each time it runs. Subclasses implement Evaluate to put these nodes
 * together into a tree. Many nodes call methods on the two targets, so SetTarget and
 * SetSecondaryTarget should be called before the tree runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Algorithms;
using AnimationData;
using App.Threading;
using App.Views;
using Archive;
using Behaviors;
using Commands;
using Configuration;
using Core;
using Handlers;
using Hud;
using Logging;
using Models;
using Nodes;
using Sessions;
using TutorialSteps;


namespace Game2{
/// <summary>
/// Concrete subclasses supply the rule tree through Evaluate. Both targets stay null until their
/// setters are called.
/// </summary>
public abstract class BehaviourContext{
/// <summary>
/// Returned by GetTarget. Several nodes cast it to ViewMediator&lt;ViewController&gt; or
/// App.Actions.Context&lt;ViewController&gt;, so the stored object must support those casts, or an
/// InvalidCastException is thrown.
/// </summary>
private ViewController TI;
/// <summary>
/// Returned by GetSecondaryTarget. This is the MoveCommand that nearly every condition and action
/// reads or changes.
/// </summary>
private MoveCommand Ti;
/// <summary>
/// Passes when the incoming event's move is the very same object as the context's secondary target.
/// </summary>
public sealed class TargetEqualsCondition:ObjectGuard{
public TargetEqualsCondition(BehaviourContext context, RuleNode<object> child) : base(new TargetEqualsFilter { Context = context }.Matches, child) { }
private sealed class TargetEqualsFilter{

public BehaviourContext Context;

public TargetEqualsFilter(){}

/// <summary>
/// Both sides are cast to object, so == compares references. The caller must pass a MoveOrderEvent;
/// any other object makes the as-cast null, and the GetMove call then throws
/// NullReferenceException.
/// </summary>
public bool Matches(object o){return (object)Context.GetSecondaryTarget()==(object)((o as MoveOrderEvent)).GetMove(); }}
}
public sealed class HasSameRefCondition:ObjectGuard{
public HasSameRefCondition(BehaviourContext context, RuleNode<object> child) : base(new HasSameRefFilter { Context = context }.Matches, child) { }
private sealed class HasSameRefFilter{

public BehaviourContext Context;

public HasSameRefFilter(){}

/// <summary>
/// Expects a ComponentMessage whose component is an ItemBatchMessage, and compares that message's
/// context by reference with the secondary target.
/// </summary>
public bool Matches(object o){return (object)Context.GetSecondaryTarget()==(((o as ComponentMessage)).component as ItemBatchMessage).context; }}
}
public sealed class IsAvailableCondition:ObjectGuard{
public IsAvailableCondition(BehaviourContext context, RuleNode<object> child) : base(new IsAvailableFilter { Context = context }.Matches, child) { }
private sealed class IsAvailableFilter{

public BehaviourContext Context;

public IsAvailableFilter(){}

/// <summary>
/// Ignores the incoming object and passes only when the secondary target's HasTarget returns true.
/// </summary>
public bool Matches(object o){return Context.GetSecondaryTarget().HasTarget(); }}
}
public sealed class IsSameAsSourceCondition:ObjectGuard{
public IsSameAsSourceCondition(BehaviourContext context, RuleNode<object> child) : base(new IsSameAsSourceFilter { Context = context }.Matches, child) { }
private sealed class IsSameAsSourceFilter{

public BehaviourContext Context;

public IsSameAsSourceFilter(){}

/// <summary>
/// Same reference check as TargetEqualsCondition, but applied to a MoveEvent's move.
/// </summary>
public bool Matches(object o){return (object)Context.GetSecondaryTarget()==(object)(((o as MoveEvent)).GetMove()); }}
}
public sealed class HasStateCondition:ObjectGuard{
public HasStateCondition(BehaviourContext context, RuleNode<object> child) : base(new HasStateFilter { Context = context }.Matches, child) { }
private sealed class HasStateFilter{

public BehaviourContext Context;

public HasStateFilter(){}

/// <summary>
/// Ignores the incoming object and passes whenever the secondary target's IsBackward returns true.
/// </summary>
public bool Matches(object o){return Context.GetSecondaryTarget().IsBackward(); }}
}
public sealed class IsNotFrozenCondition:ObjectGuard{
/// <summary>
/// The context argument is not used. The static Matches method looks only at the event, so this
/// guard does not depend on the context's targets.
/// </summary>
public IsNotFrozenCondition(BehaviourContext owner, RuleNode<object> child) : base(Matches, child) { }
private static Func<object, bool> filterCache;
      /// <summary>
      /// Passes while the event's move is not queued. SetFlagTrueAction and SetFlagFalseAction
      /// switch that flag on the secondary target, so when the event carries the same move, those
      /// actions close and reopen this guard.
      /// </summary>
      private static bool Matches(object o){ return !((o as MoveEvent)).GetMove().IsQueued();
     }}
public sealed class CanActCondition:ObjectGuard{
public CanActCondition(BehaviourContext context, RuleNode<object> child) : base(new CanActFilter { Context = context }.Matches, child) { }
private sealed class CanActFilter{

public BehaviourContext Context;

public CanActFilter(){}

/// <summary>
/// Ignores the incoming object and passes exactly when the secondary target's IsLocked returns
/// true.
/// </summary>
public bool Matches(object o){return Context.GetSecondaryTarget().IsLocked(); }}
}
public sealed class HasMatchingJobCondition:ObjectGuard{
public HasMatchingJobCondition(BehaviourContext context, RuleNode<object> child) : base(new HasMatchingJobFilter { Context = context }.Matches, child) { }
private sealed class HasMatchingJobFilter{

public BehaviourContext Context;

public HasMatchingJobFilter(){}

/// <summary>
/// Both sides are cast to Sessions.MessageBase before ==, so the operator defined for that type
/// does the comparison. The right side is the Location of a ViewReadyMessage inside a
/// ComponentMessage.
/// </summary>
public bool Matches(object o){return (global::Sessions.MessageBase)Context.GetSecondaryTarget().GetEntity()==(global::Sessions.MessageBase)((((o as ComponentMessage)).component as ViewReadyMessage).Location); }}
}
public sealed class HasSameOwnerCondition:ObjectGuard{
public HasSameOwnerCondition(BehaviourContext context, RuleNode<object> child) : base(new HasSameOwnerFilter { Context = context }.Matches, child) { }
private sealed class HasSameOwnerFilter{

public BehaviourContext Context;

public HasSameOwnerFilter(){}

/// <summary>
/// Compares the Value of an EventPayload component by reference with the secondary target.
/// </summary>
public bool Matches(object o){return (object)Context.GetSecondaryTarget()==(((o as ComponentMessage)).component as EventPayload).Value; }}
}
/// <summary>
/// Looks up a named ValueRange and passes when the number it yields lies within [minValue,
/// maxValue], inclusive at both ends.
/// </summary>
public sealed class InRangeCondition:ObjectGuard{
public InRangeCondition(BehaviourContext context, string name, int minValue, int maxValue, RuleNode<object> child) : base(new InRangeFilter { Context = context, Name = name, MinValue = minValue, MaxValue = maxValue }.Evaluate, child) { }
private sealed class InRangeFilter{

public BehaviourContext Context;
public string Name;
public int MinValue;
public int MaxValue;

public InRangeFilter(){}

/// <summary>
/// Takes the first ValueRange whose name matches and turns it into a long through SetHandle. If
/// nothing matches, the result is false. For example, with MinValue 2 and MaxValue 5, an N of 2 or
/// 5 passes and an N of 6 fails.
/// </summary>
public bool Evaluate(object o){ValueRange range=Enumerables.FirstOrDefault<ValueRange>((IEnumerable<ValueRange>)((TrackerBase)((global::Nodes.ViewMediator<ViewController>)Context.GetTarget()).GetName()).Store().Section2().GetItem(),new Func<ValueRange,bool>(this.MatchesName));if(null!=range){long N=((TrackerBase)((global::Nodes.ViewMediator<ViewController>)Context.GetTarget()).GetName()).Context().Pages().SetHandle(range);return MinValue<=N && !(MaxValue<N); }return false; }
/// <summary>
/// string.Compare with no options is culture-sensitive and case-sensitive, and it returns 0 only
/// when the two strings sort as equal.
/// </summary>
public bool MatchesName(ValueRange o){return 0==string.Compare(((RequirementNode)o).DisplayName, Name); }}
}
public sealed class HasMatchingClassCondition:ObjectGuard{
public HasMatchingClassCondition(BehaviourContext context, RuleNode<object> child) : base(new HasMatchingClassFilter { Context = context }.Matches, child) { }
private sealed class HasMatchingClassFilter{

public BehaviourContext Context;

public HasMatchingClassFilter(){}

/// <summary>
/// Compares the secondary target's own target with the item of an ItemWithTagMessage, using the
/// MessageBase == operator.
/// </summary>
public bool Matches(object o){return (global::Sessions.MessageBase)Context.GetSecondaryTarget().GetTarget()==(global::Sessions.MessageBase)((((o as ComponentMessage)).component as ItemWithTagMessage).item); }}
}
public sealed class HasSameTargetRefCondition:ObjectGuard{
public HasSameTargetRefCondition(BehaviourContext context, RuleNode<object> child) : base(new HasSameTargetRefFilter { Context = context }.Matches, child) { }
private sealed class HasSameTargetRefFilter{

public BehaviourContext Context;

public HasSameTargetRefFilter(){}

/// <summary>
/// Reference comparison between an ItemMessage's context and the secondary target itself.
/// </summary>
public bool Matches(object o){return (object)Context.GetSecondaryTarget()==(((o as ComponentMessage)).component as ItemMessage).context; }}
}
public sealed class Behaviours:ObjectGuard{
public Behaviours(BehaviourContext context, RuleNode<object> child) : base(new HasEqualRefFilter { Context = context }.Matches, child) { }
private sealed class HasEqualRefFilter{

public BehaviourContext Context;

public HasEqualRefFilter(){}

/// <summary>
/// Unlike HasSameTargetRefCondition, this compares the secondary target's entity with Equals, so
/// any override of Equals on that entity decides the outcome. A null entity throws instead of
/// failing the check.
/// </summary>
public bool Matches(object o){return Context.GetSecondaryTarget().GetEntity().Equals((((o as ComponentMessage)).component as ItemMessage).context); }}
}
/// <summary>
/// Passes when the fixed Value lies within the bounds of a named Query. Here the Query supplies the
/// range and the constructor supplies the number, which is the reverse of InRangeCondition.
/// </summary>
public sealed class HasNamedItemInRangeCondition:ObjectGuard{
public HasNamedItemInRangeCondition(BehaviourContext context, string name, int value, RuleNode<object> child) : base(new HasNamedItemInRangeFilter { Context = context, Name = name, Value = value }.Evaluate, child) { }
private sealed class HasNamedItemInRangeFilter{

public BehaviourContext Context;
public string Name;
public int Value;

public HasNamedItemInRangeFilter(){}

/// <summary>
/// Queries come from the linked nodes of the bonus on the secondary target's target. For example,
/// Minimum 1, Maximum 3 and Value 3 passes, while Value 4 fails. If no Query matches, the result is
/// false.
/// </summary>
public bool Evaluate(object o){Query match=Enumerables.FirstOrDefault<Query>((IEnumerable<Query>)((RequirementNode)Context.GetSecondaryTarget().GetTarget().GetBonus()).GetLinkedNodes(),new Func<Query,bool>(this.MatchesName));return null!=match && (match.Minimum<=Value && !(match.Maximum<Value)); }
/// <summary>
/// A Query is matched by the DisplayName of the first of its Targets.
/// </summary>
public bool MatchesName(Query o){return 0==string.Compare(Enumerables.First<RequirementNode>((IEnumerable<RequirementNode>)o.Targets()).DisplayName, Name); }}
}
public sealed class BroadcastEventAction:ObjectActionRule{
public BroadcastEventAction(BehaviourContext context) : base(new BroadcastEventWorker { Context = context }.Execute) { }
private sealed class BroadcastEventWorker{

public BehaviourContext Context;

public BroadcastEventWorker(){}

/// <summary>
/// Collects registry entries in category ShortcutKey.JP and enqueues them as one BatchItemRequest.
/// The request's State is the whole MoveCommand, not its entity.
/// </summary>
public void Execute(object o){var items=((EntityRegistry<Component2>)((TrackerBase)((global::Nodes.ViewMediator<ViewController>)Context.GetTarget()).GetName()).Store().Section12()).FindByCategory(ShortcutKey.JP);((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetRequestQueue().Enqueue((IRequest)new BatchItemRequest{Items=items, State=Context.GetSecondaryTarget()}); }}
}
/// <summary>
/// Applies amount to one randomly chosen eligible unit from an incoming item batch.
/// </summary>
public sealed class PickRandomItemAction:ObjectActionRule{
public PickRandomItemAction(BehaviourContext context, float amount) : base(new PickRandomItemWorker { Context = context, Amount = amount }.Execute) { }
private sealed class PickRandomItemWorker{

public BehaviourContext Context;
public float Amount;

public PickRandomItemWorker(){}

/// <summary>
/// UnityEngine.Random.Range with int arguments excludes the upper bound, so with 3 eligible units
/// the index is 0, 1 or 2. When no unit is eligible, nothing is updated.
/// </summary>
public void Execute(object o){var message=(o as ComponentMessage).component as ItemBatchMessage;var s=message.items;var q=Enumerables.ToList<Unit>(Enumerables.Where<Unit>((s as IEnumerable<Unit>),new Func<Unit,bool>(IsEligible)));if(0<q.Count) {var n=q[UnityEngine.Random.Range(0,q.Count)];Context.GetTarget().UpdateEntityAttribute((Context.GetSecondaryTarget().GetEntity() as ProducerEffect),n,Amount); }}
/// <summary>
/// A unit is eligible only when its parent is EffectTable.my.
/// </summary>
private static bool IsEligible(Unit o){return EffectTable.my==o.GetParent(); }}
}
public sealed class NotifyEntityInfoAction:ObjectActionRule{
public NotifyEntityInfoAction(BehaviourContext context) : base(new NotifyEntityInfoWorker { Context = context }.Execute) { }
private sealed class NotifyEntityInfoWorker{

public BehaviourContext Context;

public NotifyEntityInfoWorker(){}

/// <summary>
/// Queues a query request for the secondary target's target and entity. The request is only queued
/// here; nothing is dispatched at this point.
/// </summary>
public void Execute(object o){((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetRequestQueue().Enqueue((IRequest)new ItemQueryRequest{Item=Context.GetSecondaryTarget().GetTarget(),State=Context.GetSecondaryTarget().GetEntity()}); }}
}
public sealed class DropItemAction:ObjectActionRule{
public DropItemAction(BehaviourContext context) : base(new DropItemWorker { Context = context }.Execute) { }
private sealed class DropItemWorker{

public BehaviourContext Context;

public DropItemWorker(){}

/// <summary>
/// The entity is cast with as, so an entity that is not a ProducerEffect reaches DeactivateEntity
/// as null.
/// </summary>
public void Execute(object o){Context.GetTarget().DeactivateEntity((Context.GetSecondaryTarget().GetEntity() as ProducerEffect)); }}
}
public sealed class SetFlagTrueAction:ObjectActionRule{
public SetFlagTrueAction(BehaviourContext context) : base(new SetFlagTrueWorker { Context = context }.Execute) { }
private sealed class SetFlagTrueWorker{

public BehaviourContext Context;

public SetFlagTrueWorker(){}

/// <summary>
/// Marks the move as queued, which makes IsNotFrozenCondition fail for events that carry this move.
/// </summary>
public void Execute(object o){Context.GetSecondaryTarget().SetQueued(true); }}
}
/// <summary>
/// The counterpart of SetFlagTrueAction. It clears the queued flag again.
/// </summary>
public sealed class SetFlagFalseAction:ObjectActionRule{
public SetFlagFalseAction(BehaviourContext context) : base(new SetFlagFalseWorker { Context = context }.Execute) { }
private sealed class SetFlagFalseWorker{

public BehaviourContext Context;

public SetFlagFalseWorker(){}

public void Execute(object o){Context.GetSecondaryTarget().SetQueued(false); }}
}
public sealed class ShowMessageAction:ObjectActionRule{
public ShowMessageAction(BehaviourContext context, string message) : base(new ShowMessageWorker { Context = context, Message = message }.Execute) { }
private sealed class ShowMessageWorker{

public BehaviourContext Context;
public string Message;

public ShowMessageWorker(){}

/// <summary>
/// Dispatches a PlaceDataMessage right away, placed at the secondary target's entity and titled
/// with the fixed message.
/// </summary>
public void Execute(object o){((Dispatcher)((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetDispatcher()).Dispatch((IMessage)new PlaceDataMessage{Location=Context.GetSecondaryTarget().GetEntity(),Title=Message}); }}
}
public sealed class CreateHBAction:ObjectActionRule{
public CreateHBAction(BehaviourContext context, string firstName, string secondName) : base(new CreateHBWorker { Context = context, FirstName = firstName, SecondName = secondName }.Execute) { }
private sealed class CreateHBWorker{

public BehaviourContext Context;
public string FirstName;
public string SecondName;

public CreateHBWorker(){}

/// <summary>
/// Builds a PageWidget from the controller, its name, both strings and the move's target, and
/// dispatches it in a SceneRequest. The move is passed both directly and as the only element of the
/// argument array.
/// </summary>
public void Execute(object o){((Dispatcher)((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetDispatcher()).Dispatch((IMessage)(new SceneRequest(new PageWidget(Context.GetTarget(),((global::Nodes.ViewMediator<ViewController>)Context.GetTarget()).GetName(),FirstName,SecondName,Context.GetSecondaryTarget().GetTarget()),Context.GetSecondaryTarget(),new object[]{Context.GetSecondaryTarget()}))); }}
}
public sealed class SetValueAction:ObjectActionRule{
public SetValueAction(BehaviourContext context) : base(new SetValueWorker { Context = context }.Execute) { }
private sealed class SetValueWorker{

public BehaviourContext Context;

public SetValueWorker(){}

/// <summary>
/// Dispatches a PageRequestMessage for the secondary target's entity. No value is carried.
/// </summary>
public void Execute(object o){((Dispatcher)((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetDispatcher()).Dispatch((IMessage)new PageRequestMessage{Location=Context.GetSecondaryTarget().GetEntity()}); }}
}
public sealed class SetNodeValueAction:ObjectActionRule{
public SetNodeValueAction(BehaviourContext context, string value) : base(new SetNodeValueWorker { Context = context, Value = value }.Execute) { }
private sealed class SetNodeValueWorker{

public BehaviourContext Context;
public string Value;

public SetNodeValueWorker(){}

/// <summary>
/// Node is null when the entity is not a ProducerEffect, and the message is sent with that null
/// Node.
/// </summary>
public void Execute(object o){((Dispatcher)((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetDispatcher()).Dispatch((IMessage)new NodeValueMessage{Node=(Context.GetSecondaryTarget().GetEntity() as ProducerEffect),Value=Value}); }}
}
/// <summary>
/// Identical to SetNodeValueAction except that it dispatches an ItemValueMessage.
/// </summary>
public sealed class SetItemValueAction:ObjectActionRule{
public SetItemValueAction(BehaviourContext context, string value) : base(new SetItemValueWorker { Context = context, Value = value }.Execute) { }
private sealed class SetItemValueWorker{

public BehaviourContext Context;
public string Value;

public SetItemValueWorker(){}

public void Execute(object o){((Dispatcher)((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetDispatcher()).Dispatch((IMessage)new ItemValueMessage{Node=(Context.GetSecondaryTarget().GetEntity() as ProducerEffect),Value=Value}); }}
}
public sealed class CreateNAAction:ObjectActionRule{
public CreateNAAction(BehaviourContext context, string firstName, string secondName) : base(new CreateNAWorker { Context = context, FirstName = firstName, SecondName = secondName }.Execute) { }
private sealed class CreateNAWorker{

public BehaviourContext Context;
public string FirstName;
public string SecondName;

public CreateNAWorker(){}

/// <summary>
/// Unlike CreateHBAction, this widget gets the move itself and two null arguments, and the
/// SceneRequest receives an empty argument array.
/// </summary>
public void Execute(object o){((Dispatcher)((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetDispatcher()).Dispatch((IMessage)(new SceneRequest(new ActionWidget(Context.GetSecondaryTarget(),((global::Nodes.ViewMediator<ViewController>)Context.GetTarget()).GetName(),FirstName,SecondName,null,null),Context.GetSecondaryTarget(), new object[0]))); }}
}
public sealed class NotifyAction:ObjectActionRule{
public NotifyAction(BehaviourContext context) : base(new NotifyWorker { Context = context }.Execute) { }
private sealed class NotifyWorker{

public BehaviourContext Context;

public NotifyWorker(){}

/// <summary>
/// Queues an ItemUpdateRequest whose Item is the move's target and whose State is the move itself.
/// </summary>
public void Execute(object o){((global::App.Actions.Context<ViewController>)Context.GetTarget()).GetRequestQueue().Enqueue((IRequest)new ItemUpdateRequest{Item=Context.GetSecondaryTarget().GetTarget(),State=Context.GetSecondaryTarget()}); }}
}
protected BehaviourContext() { }
     /// <summary>
     /// Called by users of the context to get the root rule node. Targets must be set before that
     /// tree is run.
     /// </summary>
     public abstract RuleNode<object> Evaluate();

/// <summary>
/// GetTarget and SetTarget plainly read and replace the controller. Nodes built earlier see the
/// change on their next run.
/// </summary>
public ViewController GetTarget() { return TI;
     }public void SetTarget(ViewController o){TI=o; }
/// <summary>
/// Replacing the MoveCommand redirects every node that reads it, with no need to rebuild the tree.
/// </summary>
public MoveCommand GetSecondaryTarget() { return Ti;
     }public void SetSecondaryTarget(MoveCommand o){Ti=o; }
}
}
