/*
 * A button whose Refresh only calls PixtelSmsPaymentController.GetTransform and holds no state of
 * its own.
 */
using Features;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class WidgetPixtelCodeInputRequestBase : LifeViewMonoBehaviour.ButtonTriggerableBase
    {
        public override void Refresh()
        {
            PixtelSmsPaymentController.GetTransform();
        }
    }
}
