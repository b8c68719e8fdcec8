// Stands in for Prime31's EtceteraManager, the iOS dialogs' events. D/d (the obfuscated names the
// code calls) add and remove the handler of the native view being dismissed; with no device
// view here it never fires.
using System;
using Prime31;

public class EtceteraManager : AbstractManager
{
    private Action dismissingViewControllerEvent;

    public void D(Action handler)
    {
        dismissingViewControllerEvent += handler;
    }

    public void d(Action handler)
    {
        dismissingViewControllerEvent -= handler;
    }
}
