using System;
using AnimationData;
using App.Actions;
using App.Scenes;
using App.Threading;
using Archive;
using Configuration;
using Handlers;
using Hud;
using TutorialSteps;
using Views;

namespace Features
{
  /// <summary>
  /// Feeds the four subscribed message types and overlay node selections into one Relay built from
  /// the rules tree.
  /// </summary>
  public sealed class PurchaseSession : Nodes.ViewMediator<PurchaseSession>
  {
    private readonly RuleBase rules;
    private Func<ISession, MarkerOverlay> overlayFactory;
    private Relay relay;
    private MarkerOverlay overlay;
    private SecondaryItem root;

    internal SecondaryItem GetTransform()
    {
      return this.root;
    }

    private void SetRoot(SecondaryItem item)
    {
      this.root = item;
    }

    public PurchaseSession(Func<ISession, MarkerOverlay> overlayFactory, RuleBase rules)
    {
      this.overlayFactory = overlayFactory;
      this.rules = rules;
    }

    public override void Activate()
    {
      ((Context<PurchaseSession>) this).GetContext().Attach(this, new string[4]
      {
        EventKey<ItemCleared>.BCc,
        EventKey<EventPayload>.BCc,
        EventKey<ItemBatchMessage>.BCc,
        EventKey<TypesRemoved>.BCc
      });
    }

    public override void HandleMessage(IMessage message)
    {
      // Messages that arrive before GetSettings has built the relay are dropped.
      if (this.relay == null)
        return;
      this.relay.Push((object) new ComponentMessage()
      {
        component = message
      });
    }

    public override void GetSettings()
    {
      this.overlay = this.overlayFactory(this);
      this.overlay.AddSelectedHandler(new EventHandler<MarkerOverlay.SelectedEventArgs>(this.OnNodeSelected));
      this.rules.SetOwner(this);
      this.relay = new Relay(new Forwarder(this.rules.BuildTree()), new Relay.ChangeHandler(this.OnRelayChanged));
      this.SetRoot(((Context<PurchaseSession>) this).GetSettings().A<TrackedItems>().Root());
      // Without a root, the overlay is left uninitialized and listeners are notified instead.
      if (this.GetTransform() != null)
        this.overlay.Initialize(this.GetTransform());
      else
        this.NotifyListeners();
    }

    public override void GetContext()
    {
      // Removing with a new delegate works because delegates compare equal by target and method.
      this.overlay.RemoveSelectedHandler(new EventHandler<MarkerOverlay.SelectedEventArgs>(this.OnNodeSelected));
    }

    private void OnRelayChanged(Relay changedRelay)
    {
      // A relay is released only when it still holds something.
      if (changedRelay.IsEmpty())
        return;
      changedRelay.Release();
    }

    /// <summary>
    /// Has no null check, so it relies on GetSettings creating the relay right after attaching this
    /// handler.
    /// </summary>
    private void OnNodeSelected(object sender, MarkerOverlay.SelectedEventArgs args)
    {
      this.relay.Push((object) new DataEvent()
      {
        data = args.Node
      });
    }

    internal void GetName()
    {
      this.overlay.ClearRaycastTargets();
    }

    internal System.Collections.Generic.ICollection<MapRegion> GetItems(MapRegion region)
    {
      return this.overlay.FindOverlappingNodes(region);
    }

    internal void UpdateItems(MapRegion[] regions, bool highlight)
    {
      this.overlay.SetHighlight(regions, highlight);
    }
  }
}
