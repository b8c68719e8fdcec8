// Stands in for the Pixtel SMS payment component (the native "unlock" library's payment flow).
// It is part of App because its callbacks carry the project's EventBus.PaymentStepEvent. No SMS
// can be sent here: on its first frame the payment is answered Failed, and InvokeCancel answers
// Cancelled; UpdateCallback, which asks the game for the next step of a payment under way, is
// never asked. Nothing is bought or delivered.
using System;
using App.Actions;
using UnityEngine;

public class PixtelSmsPaymentManager : MonoBehaviour
{
    public event Action<EventBus.PaymentStepEvent> Callback;
    public event Func<EventBus.PaymentStepEvent, EventBus.PaymentStepEvent> UpdateCallback;

    private bool finished;

    private void Start()
    {
        Finish(EventBus.PaymentStepEvent.Failed);
    }

    public void InvokeCancel()
    {
        Finish(EventBus.PaymentStepEvent.Cancelled);
    }

    private void Finish(EventBus.PaymentStepEvent step)
    {
        if (finished) return;
        finished = true;
        if (Callback != null) Callback(step);
    }
}
