/*
 * Hosts a list of panels, each tied to one MapItem, and one relay built from injected rules in
 * GetSettings. Every subscribed message is wrapped and pushed into that relay, and events from the
 * panels (view payloads and item-change batches) go into it too. CreateView records the node it
 * was given as the context node, which later requests use as state or target. Most other methods
 * turn a Unit into a request sent through the transform, and some pass callbacks that push events
 * back into the relay. The last panel in the list counts as the top one.
 */
using System;
using System.Collections.Generic;

using AnimationData;
using Algorithms;
using App.Actions;
using App.Threading;
using Archive;
using Commands;
using Core;
using Effects;
using Features;
using Game2;
using Handlers;
using Hud;
using Messages;
using Models;
using Nodes;
using Sessions;
using TutorialSteps;
using Views;

namespace App.Scenes
{
public sealed class PanelHost : Nodes.ViewMediator<PanelHost>
{
/// <summary>
/// Matches panels whose MapItem compares equal with == to target.
/// </summary>
private class ItemMatcher
{
public MapItem target;
public bool MatchesItem (ViewBase o)
{
return o.View () == this.target;
}

}

/// <summary>
/// Closure for ShowActionDialog. Whatever the dialog returns, closing it sends a BasicRequest with
/// the host's current context node and the stored task.
/// </summary>
private class DialogCallback
{
public Context task;
public PanelHost owner;
public void OnDialogClosed (bool o,IList<QuantifiedNode> p)
{
var request=new BasicRequest ();
request.Source = this.owner.GetTag ();
request.Context = this.task;
((Context<PanelHost>)this.owner).GetTransform ().Send (request);
return;
}

}

private readonly Func<string,PanelHost,string,QuantifiedNode,ViewBase> createView;
private readonly RuleBase2 rules;
private List<ViewBase> views;
internal List<ViewBase> GetName ()
{
return this.views;
}

private void SetViews (List<ViewBase> o)
{
this.views = o;
return;
}

/// <summary>
/// Set only by CreateView to the node that its most recent panel was created for.
/// </summary>
private QuantifiedNode contextNode;
/// <summary>
/// Gets the state context model.
/// </summary>
/// <returns>The model.</returns>
public QuantifiedNode GetTag ()
{
return this.contextNode;
}

private void SetContextNode (QuantifiedNode o)
{
this.contextNode = o;
return;
}

private Relay relay;
public PanelHost (Func<string,PanelHost,string,QuantifiedNode,ViewBase> o,RuleBase2 p)
{
this.SetViews (new List<ViewBase> ());
this.createView = o;
this.rules = p;
return;
}

/// <summary>
///      Register this instance for events.
/// </summary>
public override void Activate ()
{
((Context<PanelHost>)this).GetContext ().Attach (
(IEntity)this,
new string[] {
EventKey<RequestData>.Name,
EventKey<ItemBatchMessage>.Name,
EventKey<ItemWithTagMessage>.Name,
EventKey<StyleApplied>.Name,
EventKey<EventPayload>.Name
}
);
return;
}

public override void HandleMessage (IMessage o)
{
// Messages that arrive before GetSettings has built the relay are dropped.
if (null == this.relay) {
return;
}
var componentMessage=new ComponentMessage ();
componentMessage.component = o;
this.relay.Push (componentMessage);
return;
}

public override void GetSettings ()
{
this.rules.SetTarget (this);
// The rules are pointed at this host before they are built into the relay's Forwarder.
this.relay = new Relay (new Forwarder (this.rules.BuildRules ()),new Relay.ChangeHandler (this.OnRelayChanged));
((Nodes.ViewMediator<PanelHost>)this).NotifyListeners ();
return;
}

internal void CreateView (string o,string p,QuantifiedNode q,PropertyBag r)
{
// Only MapItem nodes create a panel. Any other node returns here and leaves the context node
// unchanged.
if (null != q as MapItem == false) {
return;
}
this.SetContextNode (q);
var view=(object)this.createView (o,this,p,q) as ViewBase;
((WidgetBase)view).AddItemsChangedHandler (new EventHandler<PayloadEventArgs> (this.OnViewEvent));
view.AddItemsChangedHandler (new EventHandler<ViewBase.ItemsChangedArgs> (this.OnItemsChanged));
((WidgetBase)view).SetParameters (r);
this.GetName ().Add (view);
view.Root ();
}

internal void RemoveViewsFor (MapItem o)
{
var matcher=new ItemMatcher ();
matcher.target = o;
if (0 >= this.GetName ().Count) {
return;
}
var matching = Enumerables.Where<ViewBase> (this.GetName (),new Func<ViewBase,bool> (matcher.MatchesItem));
// The matches are copied first because the loop removes them from the same list it would otherwise
// be enumerating.
var snapshot = Enumerables.Materialize<ViewBase> (matching);
var enumerator = snapshot.GetEnumerator ();
for (;;) {
if (false != enumerator.MoveNext ()) {
} else {
break;
}
var view=enumerator.Current;
this.GetName ().Remove (view);
((WidgetBase)view).RemoveItemsChangedHandler (new EventHandler<PayloadEventArgs> (this.OnViewEvent));
view.RemoveItemsChangedHandler (new EventHandler<ViewBase.ItemsChangedArgs> (this.OnItemsChanged));
view.RefreshComponents ();
}
return;
}

internal void Deactivate ()
{
if (0 >= this.GetName ().Count) {
return;
}
// Removes only the top panel, unsubscribes it and disposes it through RefreshComponents.
var last=Enumerables.Last<ViewBase> (this.GetName ());
this.GetName ().Remove (last);
((WidgetBase)last).RemoveItemsChangedHandler (new EventHandler<PayloadEventArgs> (this.OnViewEvent));
last.RemoveItemsChangedHandler (new EventHandler<ViewBase.ItemsChangedArgs> (this.OnItemsChanged));
last.RefreshComponents ();
return;
}

internal void NotifyListeners ()
{
// Each pass removes every panel for the first panel's MapItem, including that panel itself, so the
// loop ends once the list is empty.
while (0 < this.GetName ().Count) {
var mapItem = this.GetName ()[0].View ();
this.RemoveViewsFor (mapItem);
}
return;
}

internal void SetTopViewItems (ICollection<Unit> o)
{
if (0 >= this.GetName ().Count) {
return;
}
var last=Enumerables.Last<ViewBase> (this.GetName ());
last.ApplySelection (o);
return;
}

internal void SetTopViewItem (Unit o)
{
if (0 >= this.GetName ().Count) {
return;
}
var last=Enumerables.Last<ViewBase> (this.GetName ());
last.SetItem (o);
return;
}

internal void HandleStateChange (MapItem o,ErrorCode p)
{
// Any code other than Completed, Removed or Cancelled removes the item's panels. The item's own
// state is checked separately, so for example Completed with a Removed node still removes them.
if (p != ErrorCode.Completed && p != ErrorCode.Removed && p != ErrorCode.Cancelled) {
this.RemoveViewsFor (o);
}
if (ErrorCode.Removed != o.GetNode ()) {
return;
}
this.RemoveViewsFor (o);
return;
}

internal void ShowActionDialog (Unit o,Context p)
{
var callback=new DialogCallback ();
callback.task = p;
callback.owner = this;
var request=new ItemQueryRequest ();
request.Item = o;
request.Callback = new Action<bool,IList<QuantifiedNode>> (callback.OnDialogClosed);
request.State = this.GetTag ();
((Context<PanelHost>)this).GetTransform ().Send (request);
return;
}

internal void ShowPopup (Unit o)
{
// Only Placement items are accepted. The target is the context node as a MapItem, which is null
// when it is not one.
if (((ModelEntity)o.GetBonus ()).Category != ShortcutKey.Placement) {
throw new ArgumentException (Text2.Messages2.InvalidItemCategory ());
}
var request=new PlaceRequest ();
request.source = o;
request.location = ((Context<PanelHost>)this).GetSettings ().Get<TrackedItems> ().Root ();
request.target = (object)this.GetTag () as MapItem;
((Context<PanelHost>)this).GetTransform ().Send (request);
return;
}

internal void ShowSpecialPopup (Unit o)
{
// Only Connection items are accepted. The context node is treated as a TimedNode, and the owner of
// the item's bonus is looked up on it.
if (((ModelEntity)o.GetBonus ()).Category != ShortcutKey.Connection) {
throw new ArgumentException (Text2.Messages2.InvalidItemCategory ());
}
var node=(object)this.GetTag () as TimedNode;
var owner=node.FindOwner (o.GetBonus ());
var request=new ConnectRequest ();
request.source = o;
request.primaryTarget = owner;
request.secondaryTarget = node;
((Context<PanelHost>)this).GetTransform ().Send (request);
return;
}

internal void SetItemProgress (Unit o,float p)
{
var request=new ItemUpdateRequest ();
request.Item = o;
// This request sets only the weight; ReloadItem below sends the same type with only a callback.
request.Weight = new float? (p);
((Context<PanelHost>)this).GetTransform ().Send (request);
return;
}

internal void ReloadItem (Unit o)
{
var request=new ItemUpdateRequest ();
request.Item = o;
request.Callback = new Action<Unit> (this.OnItemReloaded);
((Context<PanelHost>)this).GetTransform ().Send (request);
return;
}

internal void SendItemMessage (Unit o)
{
var relay=this.relay;
var actorEvent=new ChainedActorEvent ();
actorEvent.SetActor (o);
var progress=new ProgressEvent ();
// The progress multiplier is the Scale of the bonus owner read as a ScaleSetting.
progress.Multiplier = ((object)o.GetBonus ().GetOwner () as ScaleSetting).Scale;
actorEvent.SetParent (progress);
relay.Push (actorEvent);
return;
}

private void OnViewEvent (object o,PayloadEventArgs p)
{
this.relay.Push (p);
return;
}

private void OnItemsChanged (object o,ViewBase.ItemsChangedArgs p)
{
// The batch carries the panel's items, the current context node as the single target, and the
// panel that raised it.
this.relay.Push (new SpawnBatchEvent (p.GetItems (),new QuantifiedNode[] {
this.GetTag ()
},o));
return;
}

private void OnRelayChanged (Relay o)
{
// Releases on any non-empty change; unlike ViewNavigator, it does not also require the relay to be
// open.
if (o.IsEmpty != false) {
return;
}
o.Release ();
return;
}

private void OnItemReloaded (Unit o)
{
var relay=this.relay;
// After a reload, a StartEvent chained to the reloaded unit is pushed into the relay.
var actorEvent=new ChainedActorEvent ();
actorEvent.SetActor (o);
var startEvent=new StartEvent ();
actorEvent.SetParent (startEvent);
relay.Push (actorEvent);
return;
}
}
}
