/*
 * Keeps, for each production slot, a relay of rule-driven events and a stack of panels, and routes
 * messages and panel events between them. GetSettings builds a relay, an empty stack and a null
 * node-list entry for every slot whose category is Production, and GetContext tears all of them
 * down, disposing each stacked panel. A RewardUpdateMessage reaches only its own slot's relay,
 * while every other subscribed message is broadcast to all relays. The Show methods push a new
 * panel onto a slot's stack and subscribe OnViewEvent, which sends the panel's events to the relay
 * of the slot holding it. The isBusy flag blocks further Show and PopView calls until GetTag
 * clears it.
 */
using System;
using System.Collections.Generic;

using Algorithms;
using AnimationData;
using App.Actions;
using App.Scenery;
using App.Threading;
using Archive;
using Behaviors;
using Configuration;
using Core;
using Effects;
using Game2;
using Handlers;
using Hud;
using Logging;
using Models;
using Nodes;
using TutorialSteps;
using Views;


namespace App.Scenes
{
public sealed class ViewNavigator : Nodes.ViewMediator<ViewNavigator>
{
/// <summary>
/// Predicate holder for OnViewEvent: ContainsTarget matches a slot whose stack contains Target cast
/// to IStackableView, so a sender of another type is looked up as null.
/// </summary>
private class StackFilter
{
public object Target;
public bool ContainsTarget (KeyValuePair<Slot,Stack<IStackableView>> o)
{
return o.Value.Contains (this.Target as IStackableView);
}

}

/// <summary>
/// Dialog state for ShowItemDetail: the unit, the key used to find its slot, and that slot's relay.
/// RelayResult pushes Proceed when the dialog's source is TradeClick and Back for any other source,
/// carrying the unit in both cases.
/// </summary>
private class ResultRelay
{
public Unit item;
public object key;
public Relay presenter;
public bool MatchesKey (Slot o)
{
return o.Equals (this.key);
}

public void RelayResult (object o,PayloadEventArgs p)
{
if (ButtonAction.TradeClick == p.GetSource ()) {
this.presenter.Push (new PayloadEventArgs (ButtonAction.Proceed,string.Empty,this.item));
return;
}
this.presenter.Push (new PayloadEventArgs (ButtonAction.Back,string.Empty,this.item));
return;
}
}

private readonly Func<ViewNavigator,string,Slot,IDataView> createDataView;
private readonly Func<ViewNavigator,string,ICategorizedView> createCategorizedView;
private readonly Func<ViewNavigator,string,IItemDetailView> createItemDetailView;
private readonly Func<RuleDefinition> createRuleDefinition;
/// <summary>
/// Filled in GetSettings together with viewStacks and the node lists, so all three share the same
/// slot keys until GetContext clears them.
/// </summary>
private readonly Dictionary<Slot,Relay> relays;
/// <summary>
/// Set by each Show method and cleared only by GetTag, so a second Show or a PopView is ignored
/// until the open flow calls GetTag.
/// </summary>
private bool isBusy;
private Dictionary<Slot,List<LinkedNode>> slotNodes;
public Dictionary<Slot,List<LinkedNode>> GetName ()
{
return this.slotNodes;
}

private void SetSlotNodes (Dictionary<Slot,List<LinkedNode>> o)
{
this.slotNodes = o;
return;
}

/// <summary>
/// Cached once and reused by every later GetSettings call.
/// </summary>
private static Func<Slot,bool> productionSlotFilter;
private readonly Dictionary<Slot,Stack<IStackableView>> viewStacks;
public ViewNavigator (Func<ViewNavigator,string,Slot,IDataView> o,Func<ViewNavigator,string,ICategorizedView> p,Func<ViewNavigator,string,IItemDetailView> q,Func<RuleDefinition> r)
{
this.relays = new Dictionary<Slot,Relay>();
this.viewStacks = new Dictionary<Slot,Stack<IStackableView>>();
this.createDataView = o;
this.createCategorizedView = p;
this.createItemDetailView = q;
this.createRuleDefinition = r;
return;
}

public override void Activate ()
{
((Context<ViewNavigator>)this).GetContext ().Attach ((IEntity)this,new string[] {
EventKey<RewardUpdateMessage>.Name,
EventKey<ItemBatchMessage>.Name,
EventKey<ItemMessage>.Name,
EventKey<GroupAssigned>.Name,
EventKey<StatusChanged>.Name
});
return;
}

public override void HandleMessage (IMessage o)
{
// A reward update goes only to the relay of its own Reward slot. A null Reward or a slot without a
// relay drops the message, and it is not broadcast.
if (((IMessage)o).GetKey () == EventKey<RewardUpdateMessage>.Name) {
var message = o as RewardUpdateMessage;
if (null != message.Reward && this.relays.ContainsKey (message.Reward) != false) {
this.relays [message.Reward].Push (new PayloadEventArgs (message.Kind,message.Key,message.Arguments));
}
return;
}
// Every other subscribed message is wrapped once and the same wrapper is pushed to each slot's
// relay.
var componentMessage = new ComponentMessage ();
componentMessage.component = o;
foreach (var relay in this.relays.Values) {
relay.Push (componentMessage);
}
return;
}

public override void GetSettings ()
{
this.SetSlotNodes (new Dictionary<Slot,List<LinkedNode>> ());
ICollection<Slot> slots = ((TrackerBase)base.GetName ()).Context ().Store.Section11 ().GetItem ();
// Slots whose category is not Production get no relay, stack or node entry, so later calls for
// them return early.
if (null == ViewNavigator.productionSlotFilter) {
ViewNavigator.productionSlotFilter = ViewNavigator.IsProductionSlot;
}
var productionSlots = Enumerables.Where<Slot> (slots,ViewNavigator.productionSlotFilter);
var enumerator = productionSlots.GetEnumerator ();
for (;;) {
if (!enumerator.MoveNext ()) {
break;
}
var slot=enumerator.Current;
// Each slot gets its own RuleDefinition bound to this navigator and the slot. Its built rules feed
// the relay's Forwarder, and OnRelayChanged handles changes on that relay.
var rules=this.createRuleDefinition ();
rules.SetContext (this);
rules.SetSource (slot);
var relay=new Relay (new Forwarder (rules.BuildRules ()),new Relay.ChangeHandler (this.OnRelayChanged));
this.relays.Add (slot,relay);
this.viewStacks.Add (slot,new Stack<IStackableView> ());
// The node list starts as null, not empty.
this.GetName ().Add (slot,(List<LinkedNode>)null);
}
// Listeners are told only after every production slot is registered.
this.NotifyListeners ();
return;
}

public override void GetContext ()
{
// The node dictionary is cleared and then dropped, so GetName returns null until the next
// GetSettings.
this.GetName ().Clear ();
this.SetSlotNodes ((Dictionary<Slot,List<LinkedNode>>)null);
this.relays.Clear ();
// The stacks are drained before viewStacks.Clear, because ClearViewStack looks each slot up in
// viewStacks and does nothing once the key is gone.
foreach (var slot in this.viewStacks.Keys) {
this.ClearViewStack (slot);
}
this.viewStacks.Clear ();
return;
}

private void OnViewEvent (object o,PayloadEventArgs p)
{
var filter=new StackFilter ();
filter.Target = o;
// OnViewEvent re-wraps the event's payload in a one-element object array and pushes it to the
// first slot that holds the sender and has a relay; no other slot receives it.
var stacks = Enumerables.Where<KeyValuePair<Slot,Stack<IStackableView>>> (this.viewStacks,new Func<KeyValuePair<Slot,Stack<IStackableView>>,bool> (filter.ContainsTarget));
var args=new PayloadEventArgs (p.GetSource (),p.GetLabel (),new object[] {
p.GetPayload ()
});
var enumerator=stacks.GetEnumerator ();
for (;;) {
if (!enumerator.MoveNext ()) {
break;
}
var pair=enumerator.Current;
if (this.relays.ContainsKey (pair.Key) == false) {
continue;
}
this.relays [pair.Key].Push (args);
break;
}
return;
}

private void OnRelayChanged (Relay o)
{
// The relay is released only when it is both non-empty and open.
if (o.IsEmpty != false || o.IsOpen != true) {
return;
}
o.Release ();
return;
}

internal bool IsViewOnStack (IStackableView o)
{
var enumerator = this.viewStacks.GetEnumerator ();
for (;;) {
if (false != enumerator.MoveNext ()) {
} else {
break;
}
var pair=enumerator.Current;
// Returns true as soon as IsNotBottom yields true for any slot's stack; a false or null result
// moves on to the next slot. CategorizedView uses this to decide whether its back buttons show.
var onStack = Behaviors.CollectionExtensions.IsNotBottom<IStackableView> (pair.Value,o);
if (onStack.GetValueOrDefault () != false && onStack.HasValue) {
return  true;
}
}
return  false;
}

internal void ShowDataView (IEnumerable<LinkedNode> o,Slot p,string q)
{
if (true == this.isBusy) {
return;
}
this.isBusy = true;
if (this.viewStacks.ContainsKey (p) == false) {
return;
}
var view=this.createDataView (this,q,p);
this.viewStacks [p].Push ((IStackableView)view);
((object)this.viewStacks [p].Peek () as RewardPanelBase).AddItemsChangedHandler (new EventHandler<PayloadEventArgs> (this.OnViewEvent));
view.SetData (o);
return;
}

internal void ShowCategoryView (LinkedNode o,ICollection<LinkedNode> p,ICollection<Unit> q,Slot r,string s,ICollection<Component2> t = null)
{
if (true == this.isBusy) {
return;
}
this.isBusy = true;
if (this.viewStacks.ContainsKey (r) == false) {
return;
}
var view=this.createCategorizedView (this,s);
this.viewStacks [r].Push ((IStackableView)view);
((object)this.viewStacks [r].Peek () as RewardPanelBase).AddItemsChangedHandler (new EventHandler<PayloadEventArgs> (this.OnViewEvent));
view.Initialize (o,p,q,t);
return;
}

internal void ShowItemView (Unit o,Slot p,string q)
{
if (true == this.isBusy) {
return;
}
this.isBusy = true;
if (this.viewStacks.ContainsKey (p) == false) {
return;
}
var view=this.createItemDetailView (this,q);
this.viewStacks [p].Push ((IStackableView)view);
((object)this.viewStacks [p].Peek () as RewardPanelBase).AddItemsChangedHandler (new EventHandler<PayloadEventArgs> (this.OnViewEvent));
view.SetItem (o);
return;
}

/// <summary>
/// Finds the relay slot equal to p and returns when none matches. A unit whose value is at most
/// zero (for example 0) pushes Proceed at once with no dialog. A positive value opens a confirm
/// dialog whose answer comes back through ResultRelay.RelayResult.
/// </summary>
internal void ShowItemDetail (Unit o,object p)
{
var relay=new ResultRelay ();
relay.item = o;
relay.key = p;
var slot=Enumerables.FirstOrNull<Slot> (this.relays.Keys,new Func<Slot,bool> (relay.MatchesKey));
if (null == slot) {
return;
}
relay.presenter = this.relays [slot];
if (0L >= relay.item.GetValue ()) {
var args=new PayloadEventArgs (ButtonAction.Proceed,string.Empty,relay.item);
relay.presenter.Push (args);
return;
}
// The localized item name and the amount fill both the title and the body templates below.
var bag=new PropertyBag ();
bag.Put (Text2.Messages2.ItemNameKey (),((TrackerBase)base.GetName ()).Cache ().Localize (relay.item.GetBonus ().GetOwner ().Description));
bag.Put (Text2.Messages2.AmountKey (),relay.item.GetValue ());
var context=((Context<ViewNavigator>)this).GetContext ();
var host=base.GetName ();
var prefab=Text2.Messages2.ActionDialogPrefab ();
var parameters=new PropertyBag ();
parameters.Put (Text2.Messages2.TitleKey (),((TrackerBase)base.GetName ()).Cache ().LocalizeWithSettings (Text2.Messages2.TitleTemplate (),bag));
parameters.Put (Text2.Messages2.BodyKey (),((TrackerBase)base.GetName ()).Cache ().LocalizeWithSettings (Text2.Messages2.BodyTemplate (),bag));
parameters.Put (Text2.Messages2.ConfirmLabelKey (),((TrackerBase)base.GetName ()).Cache ().Localize (Text2.Messages2.ConfirmText ()));
parameters.Put (Text2.Messages2.CancelLabelKey (),((TrackerBase)base.GetName ()).Cache ().Localize (Text2.Messages2.CancelText ()));
var callback = new Action<object,PayloadEventArgs> (relay.RelayResult);
var widget=new ActionWidget (this,host,prefab,null,parameters,callback);
// The dialog widget is handed over as a scene request through the context's dispatcher.
var request=new SceneRequest (widget,null,null);
((Dispatcher)context).Dispatch ((IMessage)request);
return;
}

internal void SetViewData (IEnumerable<TextEntry> o,Slot p)
{
Stack<IStackableView> stack;
// A slot with no stack or an empty stack returns here. Otherwise the entries reach only the top
// panel, and only when that panel is a CategorizedView; they are dropped in every other case.
if (true != this.viewStacks.TryGetValue (p,out stack) || 0 >= stack.Count) {
return;
}
var view=(object)this.viewStacks [p].Peek () as CategorizedView;
if (null != view) {
view.SetData (o);
}
return;
}

/// <summary>
/// Disposes only the top panel. When that empties the stack, ClearViewStack runs on the now-empty
/// stack.
/// </summary>
internal void PopView (Slot o)
{
if (true == this.isBusy) {
return;
}
if (this.viewStacks.ContainsKey (o) == false) {
return;
}
var stack=this.viewStacks [o];
if (0 < stack.Count) {
((object)stack.Pop () as RewardPanelBase).Dispose ();
}
if (0 == stack.Count) {
this.ClearViewStack (o);
}
return;
}

/// <summary>
/// Pops and disposes panels from top to bottom until the stack is empty. A slot without a stack
/// does nothing.
/// </summary>
internal void ClearViewStack (Slot o)
{
if (this.viewStacks.ContainsKey (o) == false) {
return;
}
var stack=this.viewStacks [o];
for (;;) {
if (0 >= stack.Count) {
break;
}
((object)stack.Pop () as RewardPanelBase).Dispose ();
}
return;
}

/// <summary>
/// Ends the busy state, so the next Show or PopView call is accepted.
/// </summary>
internal void GetTag ()
{
this.isBusy = false;
return;
}

private static bool IsProductionSlot (Slot o)
{
return (((ModelEntity)o).Category == ShortcutKey.Production);
}

}
}
