// Stands in for Prime31's EtceteraAndroidManager: the events of the native Android dialogs. The
// event accessors carry the obfuscated names the code calls: A/a the alert's button, B/b the text
// prompt (its text, or its cancel), K/k the review prompt opening the market. There is no device
// dialog here: an alert waiting for its button is written to standard output, and the button is
// pressed with AbstractManager.Press (the player's <Button label>); a text prompt is written there
// too, and answered with AbstractManager.Prompt (the player's next line, or <Esc>), which sends its
// manager the device's message (promptFinishedWithText or promptCancelled).
using System;
using Prime31;

public class EtceteraAndroidManager : AbstractManager
{
    private Action<string> alertButtonClickedEvent;
    private Action<string> promptFinishedWithTextEvent;
    private Action promptCancelledEvent;
    private Action askForReviewWillOpenMarketEvent;

    public void A(Action<string> handler)
    {
        alertButtonClickedEvent += handler;
        Console.WriteLine("Alert: waiting for a button (<Button label> presses it)");
    }

    public void a(Action<string> handler)
    {
        alertButtonClickedEvent -= handler;
    }

    public void B(Action<string> handler)
    {
        promptFinishedWithTextEvent += handler;
        Console.WriteLine("Prompt: waiting for a text (the next line answers it, <Esc> cancels it)");
    }

    protected override bool WaitsForText()
    {
        return promptFinishedWithTextEvent != null;
    }

    public void b(Action<string> handler)
    {
        promptFinishedWithTextEvent -= handler;
    }

    public void B(Action handler)
    {
        promptCancelledEvent += handler;
    }

    public void b(Action handler)
    {
        promptCancelledEvent -= handler;
    }

    public void K(Action handler)
    {
        askForReviewWillOpenMarketEvent += handler;
    }

    public void k(Action handler)
    {
        askForReviewWillOpenMarketEvent -= handler;
    }

    /// <summary>The device's message for a text prompt confirmed with its text.</summary>
    public void promptFinishedWithText(string text)
    {
        if (promptFinishedWithTextEvent != null) promptFinishedWithTextEvent(text);
    }

    /// <summary>The device's message for a cancelled text prompt.</summary>
    public void promptCancelled(string empty)
    {
        if (promptCancelledEvent != null) promptCancelledEvent();
    }

    /// <summary>The device's message for a pressed alert button, with the button's label.</summary>
    public void alertButtonClicked(string positiveButton)
    {
        if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton);
    }
}
