public interface IChargeInvoiceReceiver
{
}
