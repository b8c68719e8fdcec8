/*
 * Drives an SMS payment dialog through its steps, in response to button presses and to payment
 * progress from the EventBus. The constructor stores itself in a static instance and subscribes to
 * PendingPurchaseFound. The static entry points forward to that instance when one exists and
 * otherwise do nothing. GetContext disposes the dialog, unsubscribes, and clears the static
 * instance. The dialog is built lazily through the factory on the first ShowDialog call. The step
 * the dialog holds (Qq, Qr, QR, Qs, QS, QT, Qt) selects how each button is handled. A payment
 * started from Qq keeps its PixtelSmsPaymentManager so that a cancel button can stop it.
 */
using System;
using App.Actions;
using App.Threading;
using Commands;
using Configuration;
using Core;
using Game2;
using Hud;
using Models;
using Nodes;
using Views;

namespace Features
{
  internal sealed class PixtelSmsPaymentController : ViewMediator<PixtelSmsPaymentController>
  {
    private static PixtelSmsPaymentController instance;
    private readonly EventBus eventBus;
    private readonly Func<ISession, PixtelSmsPaymentDialog> dialogFactory;
    private PixtelSmsPaymentManager paymentManager;
    private PixtelSmsPaymentDialog dialog;

    public PixtelSmsPaymentController(EventBus eventBus, Func<ISession, PixtelSmsPaymentDialog> dialogFactory)
    {
      PixtelSmsPaymentController.instance = this;
      this.eventBus = eventBus;
      // Any pending purchase reported by the bus opens the dialog at code entry (QT), through
      // OnReset.
      this.eventBus.PendingPurchaseFound += new Action<EventBus.ResetEvent>(this.OnReset);
      this.dialogFactory = dialogFactory;
    }

    public override void Activate()
    {
      ((Context<PixtelSmsPaymentController>) this).GetContext().Attach(this, new string[1]
      {
        EventKey<StopRequest>.BCc
      });
    }

    public override void HandleMessage(IMessage message)
    {
      if (message.GetKey() != EventKey<StopRequest>.BCc)
        return;
      // A StopRequest only asks the bus to refresh its inbox; dialog state is untouched.
      this.eventBus.RefreshInbox();
    }

    public override void GetSettings()
    {
      base.GetSettings();
    }

    /// <summary>
    /// Teardown. The unsubscribe uses a new delegate for the same method and target, which compares
    /// equal and so removes the earlier handler.
    /// </summary>
    public override void GetContext()
    {
      if (this.dialog != null)
        this.dialog.Dispose();
      this.dialog = (PixtelSmsPaymentDialog) null;
      this.eventBus.PendingPurchaseFound -= new Action<EventBus.ResetEvent>(this.OnReset);
      PixtelSmsPaymentController.instance = (PixtelSmsPaymentController) null;
      base.GetContext();
    }

    /// <summary>
    /// Static hook: opens the confirmation flow for a purchase if a controller is alive; otherwise
    /// it does nothing.
    /// </summary>
    public static void OnPurchaseCompleted(TextEntry entry)
    {
      if (PixtelSmsPaymentController.instance == null)
        return;
      PixtelSmsPaymentController.instance.ShowConfirmation(entry);
    }

    /// <summary>
    /// Static hook that opens the dialog at code entry, if a controller exists.
    /// </summary>
    public static void GetTransform()
    {
      if (PixtelSmsPaymentController.instance == null)
        return;
      PixtelSmsPaymentController.instance.ShowCodeEntry();
    }

    public static void OnSessionChanged(EventBus.SessionChangedEvent sessionEvent)
    {
      if (PixtelSmsPaymentController.instance == null)
        return;
      PixtelSmsPaymentController.instance.ApplySessionChange(sessionEvent);
    }

    private void ShowConfirmation(TextEntry entry)
    {
      // If eventBus.IsPurchasePending accepts the title, the dialog opens at pending (QS);
      // otherwise it opens at confirm (QR).
      if (this.eventBus.IsPurchasePending(entry.Title))
        this.ShowDialog(DialogStep.QS, entry);
      else
        this.ShowDialog(DialogStep.QR, entry);
    }

    private void ShowCodeEntry()
    {
      this.ShowDialog(DialogStep.QT, (TextEntry) null);
    }

    private void ApplySessionChange(EventBus.SessionChangedEvent sessionEvent)
    {
      this.eventBus.ShowPortal(sessionEvent);
    }

    /// <summary>
    /// The first call creates the dialog and hooks OnDialogTrigger exactly once, because the dialog
    /// field is then kept until teardown.
    /// </summary>
    private void ShowDialog(DialogStep state, TextEntry entry = null)
    {
      if (this.dialog == null)
      {
        this.dialog = this.dialogFactory((ISession) this);
        this.dialog.AddItemsChangedHandler(new EventHandler<PayloadEventArgs>(this.OnDialogTrigger));
      }
      // While the dialog is showing, any new request is ignored, so the current step and purchase
      // are kept.
      if (this.dialog.IsActive())
        return;
      if (entry != null)
      {
        // With an entry, the dialog opens only after the item for the entry's text is resolved and
        // the ItemRequest callback supplies a unit. If no item is found, nothing is shown.
        Component2 item = ((TrackerBase) base.GetName()).Store().Section12().SetHandle(entry.Text);
        if (item != null)
        {
          ((Context<PixtelSmsPaymentController>) this).GetTransform().A((IRequest) new ItemRequest()
          {
            Callback = (Action<Unit>) (unit => this.dialog.Show(state, entry, unit)),
            Item = item
          });
        }
        return;
      }
      this.dialog.Show(state, (TextEntry) null, (Unit) null);
    }

    private void HideDialog()
    {
      if (this.dialog == null)
        return;
      this.dialog.View();
    }

    /// <summary>
    /// Reports Qq when no dialog exists yet. Qq is also the step the dialog returns to after it is
    /// hidden.
    /// </summary>
    private DialogStep GetDialogState()
    {
      if (this.dialog != null)
        return this.dialog.Root();
      return DialogStep.Qq;
    }

    private void SetDialogState(DialogStep state)
    {
      if (this.dialog == null)
        return;
      this.dialog.SetState(state);
    }

    private void OnReset(EventBus.ResetEvent resetEvent)
    {
      this.ShowDialog(DialogStep.QT, (TextEntry) null);
    }

    private void OnDialogTrigger(object sender, PayloadEventArgs args)
    {
      switch (args.GetSource())
      {
        case ButtonAction.TradeClick:
          // From Qq, a trade press moves to Qr and starts a payment for the dialog's purchase
          // title. Later progress arrives through OnPaymentStep.
          if (this.GetDialogState() == DialogStep.Qq)
          {
            this.SetDialogState(DialogStep.Qr);
            this.paymentManager = this.eventBus.StartPayment(this.dialog.GetPurchase().Title, new Action<EventBus.PaymentStepEvent>(this.OnPaymentStep));
            break;
          }
          if (DialogStep.QS == this.GetDialogState() || DialogStep.Qs == this.GetDialogState())
          {
            this.SetDialogState(DialogStep.QR);
            break;
          }
          // Only the code-entry steps QT and Qt go on to verify the typed label; any other step
          // ignores the press.
          if (DialogStep.QT != this.GetDialogState() && DialogStep.Qt != this.GetDialogState())
            break;
          if (this.eventBus.VerifyCode(args.GetLabel()))
          {
            this.HideDialog();
            break;
          }
          // A rejected code moves to Qt, so the next press verifies again from the retry step.
          this.SetDialogState(DialogStep.Qt);
          break;
        case ButtonAction.Tu:
        case ButtonAction.TY:
          // During Qr, a cancel press cancels the running payment instead of closing the dialog.
          // If no manager was returned, the press does nothing.
          if (DialogStep.Qr == this.GetDialogState())
          {
            if (this.paymentManager == null)
              break;
            this.paymentManager.InvokeCancel();
            break;
          }
          this.HideDialog();
          break;
        // tB always returns to code entry, whatever the current step.
        case ButtonAction.tB:
          this.SetDialogState(DialogStep.QT);
          break;
        case ButtonAction.Tx:
          break;
      }
    }

    /// <summary>
    /// Payment progress steps: BNt and BNv close the dialog, BNT moves to Qs, and BNU and BNu move
    /// to QS. Any other step is ignored.
    /// </summary>
    private void OnPaymentStep(EventBus.PaymentStepEvent step)
    {
      if (EventBus.PaymentStepEvent.BNt == step)
      {
        this.HideDialog();
      }
      else
      {
        if (EventBus.PaymentStepEvent.BNT == step)
        {
          this.SetDialogState(DialogStep.Qs);
          return;
        }
        if (EventBus.PaymentStepEvent.BNU == step)
        {
          this.SetDialogState(DialogStep.QS);
          return;
        }
        if (EventBus.PaymentStepEvent.BNu == step)
        {
          this.SetDialogState(DialogStep.QS);
          return;
        }
        if (EventBus.PaymentStepEvent.BNv != step)
          return;
        this.HideDialog();
      }
    }
  }
}
