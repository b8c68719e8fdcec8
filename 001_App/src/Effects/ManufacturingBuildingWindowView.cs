/*
 * Three panels that ViewNavigator stacks per slot. Each is built with its path made from the view
 * path prefix plus a given name, takes its data once through a setter that starts LoadView, and in
 * NotifyReady hands that data to window components. It then keeps the window disabled and attached
 * while the window loads, and OnLoadComplete re-enables it and calls Root. CategorizedView and
 * DataView stay registered with the scope's catalog for the length of the load, while
 * ItemDetailView never registers.
 */
using System;
using System.Collections.Generic;

using Algorithms;
using App.Actions;
using App.Core;
using App.Scenes;
using App.Views;
using Core;
using Game2;
using Handlers;
using Models;
using Nodes;
using TutorialSteps;
using Views;


namespace Effects
{
/// <summary>
/// Category panel. The root stays locked from Initialize until OnLoadComplete or Dispose unlocks it.
/// </summary>
public sealed class CategorizedView : RewardPanelBase,ICategorizedView,IStackableView
{
private LinkedNode rootNode;
private ICollection<LinkedNode> categories;
private ICollection<Unit> units;
private ICollection<Component2> components;
private IEnumerable<TextEntry> pendingEntries;
private ICategoryProvider categoryProvider;
private IDescriptorHandler descriptorHandler;
private static Func<LifeViewMonoBehaviour.ButtonCustomEventBase,bool> backButtonFilter;

public CategorizedView (ViewNavigator o,string p) : base (o,((Nodes.ViewMediator<ViewNavigator>)o).GetName (),string.Concat (Text2.Messages2.ViewPathPrefix (),p))
{
}

/// <summary>
/// The guard tests units, so a call with a null unit collection does not count as the first call,
/// and a later Initialize still goes through.
/// </summary>
public void Initialize (LinkedNode o,ICollection<LinkedNode> p,ICollection<Unit> q,ICollection<Component2> r = null)
{
if (null != this.units) {
return;
}
this.units = q;
this.rootNode = o;
this.categories = p;
this.components = r;
this.pendingEntries = null;
scope.Catalog ().Register (this);
base.LoadView (panelKey);
return;
}

/// <summary>
/// Before NotifyReady there is no handler yet, so the entries are kept and applied there. A second
/// early call replaces the first.
/// </summary>
public void SetData (IEnumerable<TextEntry> o)
{
if (null != this.descriptorHandler) {
this.descriptorHandler.SetPaymentProducts (o);
return;
}
this.pendingEntries = o;
return;
}

protected override void NotifyReady ()
{
this.categoryProvider = ((object)((WidgetBase)this).View ().FindComponent<ICategoryProvider> (false) as ICategoryProvider);
this.descriptorHandler = ((object)((WidgetBase)this).View ().FindComponent<IDescriptorHandler> (false) as IDescriptorHandler);
// Categories and units are always assigned; the root node and the component removal apply only
// when a root node was given.
this.categoryProvider.Assign (this.categories,this.units);
if (null != this.rootNode) {
this.categoryProvider.Add2 (this.rootNode);
this.categoryProvider.Remove2 (this.components);
}
if (null != this.pendingEntries) {
this.descriptorHandler.SetPaymentProducts (this.pendingEntries);
this.pendingEntries = null;
}
// The window stays disabled from here until OnLoadComplete enables it.
this.categoryProvider.OnCategoryChanged += new EventHandler<EventArgs> (this.OnCategoryChanged);
((WidgetBase)this).View ().SetEnabled (false);
((WidgetBase)this).View ().SetAttached (true);
((WidgetBase)this).View ().WindowComponent ().OnPreloadComplete += new EventHandler<EventArgs> (this.OnPreloadComplete);
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete += new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().WindowComponent ().Load (scope);
return;
}

private void OnPreloadComplete (object o,EventArgs p)
{
((WidgetBase)this).View ().WindowComponent ().OnPreloadComplete -= new EventHandler<EventArgs> (this.OnPreloadComplete);
LifeViewMonoBehaviour.ButtonCustomEventBase[] buttons=Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase> (((Table<WidgetWindow,LifeViewMonoBehaviour.WidgetWindowBase>)((WidgetBase)this).View ()).GetWindow (),true);
if (null == CategorizedView.backButtonFilter) {
CategorizedView.backButtonFilter = CategorizedView.IsBackButton;
}
var backButtons=Enumerables.Where<LifeViewMonoBehaviour.ButtonCustomEventBase> (buttons,CategorizedView.backButtonFilter);
// Back buttons are shown only when the navigator reports this panel as on a stack by
// IsViewOnStack.
bool visible = ((object)parentScope as ViewNavigator).IsViewOnStack (this);
foreach (var button in backButtons) {
button.gameObject.SetActive (visible);
}
return;
}

private void OnLoadComplete (object o,EventArgs p)
{
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().SetEnabled (true);
// The load is finished, so the catalog registration made in Initialize ends here before Root runs.
scope.Catalog ().Unregister (this);
this.Root ();
return;
}

private void OnCategoryChanged (object o,EventArgs p)
{
return;
}

public override void Dispose ()
{
if (null != this.categoryProvider) {
this.categoryProvider.OnCategoryChanged -= new EventHandler<EventArgs> (this.OnCategoryChanged);
}
// A panel disposed while its window loads leaves no handler on the pooled window and releases
// the root, as DataView does.
if (null != ((WidgetBase)this).View ()) {
((WidgetBase)this).View ().WindowComponent ().OnPreloadComplete -= new EventHandler<EventArgs> (this.OnPreloadComplete);
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
}
scope.Catalog ().Unregister (this);
base.Dispose ();
return;
}

private static bool IsBackButton (LifeViewMonoBehaviour.ButtonCustomEventBase o)
{
return o.OnClickEvent == ButtonAction.Back;
}
}
public sealed class ItemDetailView : RewardPanelBase,IItemDetailView,IStackableView
{
private Unit item;

public ItemDetailView (ViewNavigator o,string p) : base (o,((Nodes.ViewMediator<ViewNavigator>)o).GetName (),string.Concat (Text2.Messages2.ViewPathPrefix (),p))
{
}

public void SetItem (Unit o)
{
// First call wins; later items are ignored.
if (null != this.item) {
return;
}
this.item = o;
this.LoadView (panelKey);
return;
}

protected override void NotifyReady ()
{
((WidgetBase)this).View ().SetEnabled (false);
((WidgetBase)this).View ().SetAttached (true);
var itemHandler=((object)((WidgetBase)this).View ().FindComponent<IItemHandler> (false) as IItemHandler);
// The item is bound to the offer handler before the window load starts.
itemHandler.AssignOfferItem (this.item);
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete += new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().WindowComponent ().Load (scope);
return;
}

private void OnLoadComplete (object o,EventArgs p)
{
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().SetEnabled (true);
this.Root ();
return;
}

public override void Dispose ()
{
if (null != ((WidgetBase)this).View ()) {
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
}
base.Dispose ();
return;
}
}
public sealed class DataView : RewardPanelBase,IDataView,IStackableView
{
private Slot slot;
private IEnumerable<LinkedNode> nodes;

public DataView (ViewNavigator o,string p,Slot q) : base (o,((Nodes.ViewMediator<ViewNavigator>)o).GetName (),string.Concat (Text2.Messages2.ViewPathPrefix (),p))
{
this.slot = q;
}

public void SetData (IEnumerable<LinkedNode> o)
{
// First call wins. The panel holds the catalog registration only while loading; OnLoadComplete
// or Dispose removes it.
if (null != this.nodes) {
return;
}
scope.Catalog ().Register (this);
this.nodes = o;
base.LoadView (panelKey);
return;
}

public override void Dispose ()
{
if (null != ((WidgetBase)this).View ()) {
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
}
scope.Catalog ().Unregister (this);
base.Dispose ();
return;
}

protected override void NotifyReady ()
{
((WidgetBase)this).View ().SetEnabled (false);
((WidgetBase)this).View ().SetAttached (true);
var meshHandler=((object)((WidgetBase)this).View ().FindComponent<IMeshHandler> (false) as IMeshHandler);
// The slot given at construction and the nodes from SetData are both bound before the window load
// starts.
meshHandler.SetProduct (this.slot);
meshHandler.SetCategoryList (this.nodes);
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete += new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().WindowComponent ().Load (scope);
return;
}

private void OnLoadComplete (object o,EventArgs p)
{
((WidgetBase)this).View ().WindowComponent ().OnLoadComplete -= new EventHandler<EventArgs> (this.OnLoadComplete);
((WidgetBase)this).View ().SetEnabled (true);
this.Root ();
// Root runs before the catalog registration made in SetData is removed.
scope.Catalog ().Unregister (this);
return;
}
}
}
