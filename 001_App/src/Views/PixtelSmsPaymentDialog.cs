/*
 * A dialog view for the SMS payment flow that records its step, purchase, unit and active flag
 * even while the view is still loading. Calls made before loading only store these values.
 * OnViewLoaded maps six steps to their GameObjects, marks the view loaded, and replays Show if the
 * dialog became active in the meantime. SetState and SetPurchase push changes to the view only
 * after loading, and SetState also requires the dialog to be active.
 */
using App.Actions;
using Core;
using Features;
using Nodes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Views
{
  public sealed class PixtelSmsPaymentDialog : WidgetBase
  {
    /// <summary>
    /// Filled once in OnViewLoaded with QT, Qt, QR, Qs, QS and Qr. Qq has no entry.
    /// </summary>
    private readonly Dictionary<DialogStep, GameObject> stateObjects = new Dictionary<DialogStep, GameObject>();
    private readonly ISession session;
    private ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase paymentView;
    private TextEntry purchase;
    private Unit unit;
    private bool loaded;
    private bool active;
    private DialogStep state = DialogStep.Qq;

    public PixtelSmsPaymentDialog(ISession session, string viewName)
      : base(session.GetName())
    {
      this.session = session;
      // Loading starts in the constructor, so Show can be called before the view is ready.
      this.LoadView(viewName);
    }

    public void Show(DialogStep state, TextEntry purchase, Unit unit)
    {
      // Active is set before SetState, so the step is shown immediately if the view has already
      // loaded.
      this.active = true;
      this.SetState(state);
      this.SetPurchase(purchase, unit);
      if (!this.loaded)
        return;
      base.View().c(true);
      base.View().B(true);
    }

    /// <summary>
    /// Hides the dialog and resets the step to Qq and the purchase to null. The controller
    /// therefore treats the next trade press as the start of a new payment.
    /// </summary>
    public void View()
    {
      this.active = false;
      this.state = DialogStep.Qq;
      this.purchase = (TextEntry) null;
      this.unit = (Unit) null;
      if (!this.loaded)
        return;
      base.View().B(false);
      base.View().c(false);
    }

    /// <summary>
    /// The step is always stored. It is pushed to the view only when loaded and active, and then it
    /// must be one of the six mapped steps, or the lookup throws.
    /// </summary>
    public void SetState(DialogStep state)
    {
      this.state = state;
      if (!this.loaded || !this.active)
        return;
      this.paymentView.ShowState(this.stateObjects[state]);
    }

    public void SetPurchase(TextEntry purchase, Unit unit)
    {
      this.purchase = purchase;
      this.unit = unit;
      if (!this.loaded)
        return;
      this.paymentView.SetPurchase(purchase, unit);
    }

    public DialogStep Root()
    {
      return this.state;
    }

    public TextEntry GetPurchase()
    {
      return this.purchase;
    }

    public bool IsActive()
    {
      return this.active;
    }

    /// <summary>
    /// The view starts hidden, and OnViewLoaded is subscribed before loading is triggered.
    /// </summary>
    protected override void NotifyReady()
    {
      base.View().c(false);
      base.View().B().OnLoadComplete += new System.EventHandler<EventArgs>(this.OnViewLoaded);
      base.View().B().A(scope);
      base.NotifyReady();
    }

    private void OnViewLoaded(object sender, EventArgs args)
    {
      // Unsubscribing makes this run once. A second run would throw on the duplicate Add calls.
      base.View().B().OnLoadComplete -= new System.EventHandler<EventArgs>(this.OnViewLoaded);
      this.paymentView = base.View().A<ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase>(false) as ApplicationViewMonoBehaviour.DialoguePixtelSmsPaymentBase;
      this.stateObjects.Add(DialogStep.QT, this.paymentView.DialogueCode);
      this.stateObjects.Add(DialogStep.Qt, this.paymentView.DialogueCodeRetry);
      this.stateObjects.Add(DialogStep.QR, this.paymentView.DialogueConfirm);
      this.stateObjects.Add(DialogStep.Qs, this.paymentView.DialoguePurchaseFailed);
      this.stateObjects.Add(DialogStep.QS, this.paymentView.DialoguePurchasePending);
      this.stateObjects.Add(DialogStep.Qr, this.paymentView.DialoguePurchaseSending);
      this.loaded = true;
      // A Show that arrived during loading is replayed with the stored step, purchase and unit;
      // otherwise the view stays hidden.
      if (this.active)
        this.Show(this.state, this.purchase, this.unit);
      else
        base.View().c(false);
    }
  }
}
