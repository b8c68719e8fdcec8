/*
 * A button whose Refresh finds a DialogueShopOfferContainerBase from its parent object and passes
 * that dialog's child dialogues to PixtelSmsPaymentController.OnPurchaseCompleted; if none is
 * found, nothing happens.
 */
using Features;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class WidgetPixtelOpenPurchaseBase : LifeViewMonoBehaviour.ButtonTriggerableBase
    {
        public override void Refresh()
        {
            DialogueShopOfferContainerBase dialog = transform.parent.gameObject.FindComponent<DialogueShopOfferContainerBase>(true);
            if (null != dialog)
            {
                PixtelSmsPaymentController.OnPurchaseCompleted(dialog.GetChildDialogues());
            }
        }
    }
}
