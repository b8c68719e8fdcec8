using Handlers;

/// <summary>
/// An item view that shows one cost summary.
/// </summary>
public interface IChargeInvoiceReceiver
{
    void SetChargeInvoice(CostedNode.CostSummary chargeInvoice);
}
