/*
 * A button whose Refresh passes its public WebViewType field to
 * PixtelSmsPaymentController.OnSessionChanged, without any other state.
 */
using App.Actions;
using Features;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class WidgetPixtelOpenWebViewBase : LifeViewMonoBehaviour.ButtonTriggerableBase
    {
        public EventBus.SessionChangedEvent WebViewType;

        public override void Refresh()
        {
            PixtelSmsPaymentController.OnSessionChanged(WebViewType);
        }
    }
}
