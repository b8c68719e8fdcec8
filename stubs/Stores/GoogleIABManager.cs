// Stands in for Prime31's GoogleIABManager (Google Play in-app billing events), reshaped as the
// code calls it. It is part of App because the events carry the project's FacebookIntegration
// records. GoogleIab answers through it: billing is not supported and every request fails, so
// nothing is bought or delivered.
using System;
using System.Collections.Generic;
using FacebookIntegration;
using Prime31;

public class GoogleIABManager : AbstractManager
{
    public event Action BillingSupported;
    public event Action<string> BillingNotSupported;
    public event Action<ItemRecord2> PurchaseSucceeded;
    public event Action<string> PurchaseFailed;
    public event Action<string, string> PurchaseCompleteAwaitingVerification;
    public event Action<ItemRecord2> ConsumePurchaseSucceeded;
    public event Action<string> ConsumePurchaseFailed;
    public event Action<List<ItemRecord2>, List<ItemSummary>> QueryInventorySucceeded;
    public event Action<string> QueryInventoryFailed;

    /// <summary>The billing service's message that billing can't be used.</summary>
    public void billingNotSupported(string error)
    {
        if (BillingNotSupported != null) BillingNotSupported(error);
    }

    public void purchaseFailed(string error)
    {
        if (PurchaseFailed != null) PurchaseFailed(error);
    }

    public void consumePurchaseFailed(string error)
    {
        if (ConsumePurchaseFailed != null) ConsumePurchaseFailed(error);
    }

    public void queryInventoryFailed(string error)
    {
        if (QueryInventoryFailed != null) QueryInventoryFailed(error);
    }
}
