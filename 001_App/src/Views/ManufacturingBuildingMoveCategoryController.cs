/*
 * Provides ViewBase, the panel base used by PanelHost, and ItemListView, a panel that gathers
 * units against a footprint's requirements. A ViewBase is tied to one MapItem and raises an
 * items-changed event that PanelHost turns into a spawn batch. Root runs the subclass's
 * HandleBack, and RefreshComponents disposes the panel. NotifyReady shows the map item through an
 * entity handler and keeps the window disabled until its load completes. ItemListView collects
 * selected units across calls, requests items for each overspent cost, and loads its view only
 * after every request has been confirmed.
 */
using System;
using System.Collections.Generic;

using Algorithms;
using App.Actions;
using App.Core;
using App.Scenes;
using App.Views;
using Commands;
using Configuration;
using Core;
using Effects;
using Game2;
using Handlers;
using Models;
using Nodes;
using Sessions;
using Views;


namespace Views
{
public abstract class ViewBase : WidgetBase
{
public class ItemsChangedArgs : EventArgs
{
private IEnumerable<Component2> items;
public IEnumerable<Component2> GetItems ()
{
return this.items;
}

private void SetItems (IEnumerable<Component2> o)
{
this.items = o;
return;
}

public ItemsChangedArgs (IEnumerable<Component2> o)
{
this.SetItems (o);
return;
}

}

/// <summary>
/// Raised through RaiseItemsChanged with this panel as the sender; PanelHost subscribes in
/// CreateView.
/// </summary>
private EventHandler<ViewBase.ItemsChangedArgs> itemsChanged;
public void AddItemsChangedHandler (EventHandler<ViewBase.ItemsChangedArgs> o)
{
this.itemsChanged += o;
return;
}

public void RemoveItemsChangedHandler (EventHandler<ViewBase.ItemsChangedArgs> o)
{
this.itemsChanged -= o;
return;
}

protected readonly string viewKey;
protected readonly PanelHost ownerHost;
private MapItem mapItem;
protected abstract void HandleBack ();
public abstract void ApplySelection (ICollection<Unit> p0);
public MapItem View ()
{
return this.mapItem;
}

private void SetMapItem (MapItem o)
{
this.mapItem = o;
return;
}

/// <summary>
/// Every entry is released in Dispose before the base disposal.
/// </summary>
private readonly List<IPoolable> poolables;
/// <summary>
/// Initializes a new instance of this class.
/// </summary>
public ViewBase (PanelHost o,string p,MapItem q) : base (((Nodes.ViewMediator<PanelHost>)o).GetName ())
{
this.poolables = new List<IPoolable> ();
this.ownerHost = o;
this.SetMapItem (q);
this.viewKey = Text2.Messages2.ViewPathPrefix () + p;
return;
}

public virtual void Root ()
{
this.HandleBack ();
return;
}

public virtual void RefreshComponents ()
{
this.Dispose ();
return;
}

/// <summary>
/// Loads the prefab used for this class.
/// </summary>
protected override void NotifyReady ()
{
base.NotifyReady ();
((WidgetBase)this).View ().SetEnabled (false);
((WidgetBase)this).View ().SetAttached (true);
var entityHandler = ((object)((WidgetBase)this).View ().FindComponent<IEntityHandler> (false) as IEntityHandler);
// The entity handler is given only this panel's own MapItem.
entityHandler.Show (new MapItem[] {
this.View ()
});
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete += new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().WindowComponent ().Load (scope);
return;
}

private void OnLoadComplete (object o,EventArgs p)
{
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().SetEnabled (true);
return;
}

public virtual void SetItem (Unit o)
{
return;
}

protected void RaiseItemsChanged (IEnumerable<Component2> o)
{
this.itemsChanged.Invoke (this,new ViewBase.ItemsChangedArgs (o));
return;
}

public override void Dispose ()
{
var enumerator = this.poolables.GetEnumerator ();
for (;;) {
if (false != enumerator.MoveNext ()) {
} else {
break;
}
var poolable=enumerator.Current;
poolable.Release ();
}
base.Dispose ();
return;
}
}
}
namespace Effects
{
public class ItemListView : ViewBase
{
/// <summary>
/// Each confirmed unit is added to the owner. When the count reaches the number of requests the
/// view loads; with 2 requests, for example, it loads on the second confirmation.
/// </summary>
private class SelectionCallback
{
public List<ItemRequest> choices;
public ItemListView owner;
public void OnItemConfirmed (Unit o)
{
this.owner.confirmedUnits.Add (o);
if (this.owner.confirmedUnits.Count == this.choices.Count) {
this.owner.LoadView (this.owner.viewKey);
}
return;
}
}

private static Func<CostedNode.CostSummary,bool> overspentFilter;
private List<Unit> selectedUnits;
private List<Unit> confirmedUnits;
/// <summary>
/// Initializes a new instance of this class.
/// </summary>
public ItemListView (PanelHost o,string p,MapItem q) : base (o,p,q)
{
this.selectedUnits = new List<Unit> (); this.confirmedUnits = new List<Unit> ();
return;
}

protected override void HandleBack ()
{
// Clears both lists first. When the footprint has requirements they are raised as changed items
// for PanelHost; with none, the view loads at once.
var requirements = ((RequirementNode)base.View ().GetFootprint ()).HasModelType ();
this.selectedUnits.Clear ();
this.confirmedUnits.Clear ();
if (0 < requirements.Count) {
base.RaiseItemsChanged (requirements);
} else {
this.LoadView (this.viewKey);
}
return;
}

public override void ApplySelection (ICollection<Unit> o)
{
var callback=new SelectionCallback ();
callback.owner = this;
// Selections add up across calls, and the requests go out only once the total equals the
// requirement count; with 3 requirements, calls with 2 and then 1 units proceed on the second
// call.
this.selectedUnits.AddRange (o);
if (this.selectedUnits.Count != ((RequirementNode)base.View ().GetFootprint ()).HasModelType ().Count) {
return;
}
callback.choices = new List<ItemRequest> ();
var units = this.selectedUnits.GetEnumerator ();
for (;;) {
if (!units.MoveNext ()) {
break;
}
var unit=units.Current;
if (null == ItemListView.overspentFilter) {
ItemListView.overspentFilter = ItemListView.IsOverspent;
}
var summaries = Enumerables.Where<CostedNode.CostSummary> (unit.bindings,ItemListView.overspentFilter).GetEnumerator ();
for (;;) {
if (!summaries.MoveNext ()) {
break;
}
var summary=summaries.Current;
var component = ((TrackerBase)scope).Store ().Section12 ().FindByOwner (summary.GetNode (),(Func<Component2,bool>)null);
// A cost summary with no matching component is skipped, so it adds no request.
if (null == component) {
continue;
}
callback.choices.Add (new ItemRequest () {
Item = ((TrackerBase)scope).Store ().Section12 ().FindByOwner (summary.GetNode (),(Func<Component2,bool>)null),
Count = (ushort)summary.GetDeficit (),
Callback = new Action<Unit> (callback.OnItemConfirmed)
});
}
}
// With no overspent costs there is nothing to confirm, so the view loads right away.
if (callback.choices.Count == 0) {
this.LoadView (this.viewKey);
return;
}
var requests = callback.choices.GetEnumerator ();
for (;;) {
if (!requests.MoveNext ()) {
break;
}
var current=requests.Current;
((Context<PanelHost>)this.ownerHost).GetTransform ().Send (current);
}
return;
}

public override void SetItem (Unit o)
{
// Sends a batch update for the current selection; the base SetItem does nothing.
this.RequestBatchUpdate ();
base.SetItem (o);
return;
}

/// <summary>
/// Loads the prefab.
/// </summary>
protected override void NotifyReady ()
{
// The selected and confirmed units are bound before the base NotifyReady shows the map item and
// starts the window load.
var receiver = ((object)((WidgetBase)this).View ().FindComponent<IAvailableSlotReceiver> (false) as IAvailableSlotReceiver);
receiver.SetOfferItems (this.selectedUnits.AsReadOnly ());
var binder = ((object)((WidgetBase)this).View ().FindComponent<IOfferBinder> (false) as IOfferBinder);
binder.SetOffers (this.confirmedUnits);
base.NotifyReady ();
return;
}

private void RequestBatchUpdate ()
{
var request=new BatchUpdateRequest ();
request.Items = this.selectedUnits;
request.Callback = new Action<IEnumerable<Unit>> (this.OnBatchUpdated);
((Context<PanelHost>)this.ownerHost).GetTransform ().Send (request);
return;
}

private void OnWindowStateChanged (object o,EventArgs p)
{
if (((WidgetBase)this).View ().IsActive () != true || ((WidgetBase)this).View ().IsEnabled () != true) {
return;
}
this.RequestBatchUpdate ();
return;
}

private static bool IsOverspent (CostedNode.CostSummary o)
{
return o.IsOverspent () ;
}

private void OnBatchUpdated (IEnumerable<Unit> o)
{
// The dialogue children are initialized only while the panel still has a view.
if (((WidgetBase)this).View () != null) {
var dialogue=Life.Unity.Utility.UnityGameObjectHelper.FindComponent<LifeViewMonoBehaviour.DialogueBase> (((Table<WidgetWindow,LifeViewMonoBehaviour.WidgetWindowBase>)((WidgetBase)this).View ()).GetWindow ().gameObject,true);
dialogue.InitializeChildren ();
}
return;
}
}
}
