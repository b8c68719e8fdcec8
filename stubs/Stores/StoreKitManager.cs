// Stands in for Prime31's StoreKitManager (iOS in-app purchases), reshaped as the code calls it:
// add/remove methods for its events. It is part of App because the events carry the project's
// FacebookIntegration records. There is no App Store here: StoreKitBinding answers that payments
// can't be made and no event ever fires, so nothing is bought or delivered.
using System;
using System.Collections.Generic;
using FacebookIntegration;
using Prime31;

public class StoreKitManager : AbstractManager
{
    /// <summary>Whether purchases are confirmed without the game's say.</summary>
    public static bool autoConfirmTransactions = true;

    private Action<List<ItemRecord>> productIdsReceived;
    private Action<string> productIdsFailureReceived;
    private Action<TransactionRecord> productPurchased;
    private Action<TransactionRecord> productPurchaseConfirmed;
    private Action<string> restoreTransactionsFailed;
    private Action<string> productPurchaseDeferred;

    public void addProductIdsReceivedEvent(Action<List<ItemRecord>> handler) { productIdsReceived += handler; }
    public void removeProductIdsReceivedEvent(Action<List<ItemRecord>> handler) { productIdsReceived -= handler; }
    public void addProductIdsFailureReceivedEvent(Action<string> handler) { productIdsFailureReceived += handler; }
    public void removeProductIdsFailureReceivedEvent(Action<string> handler) { productIdsFailureReceived -= handler; }
    public void addProductPurchasedEvent(Action<TransactionRecord> handler) { productPurchased += handler; }
    public void removeProductPurchasedEvent(Action<TransactionRecord> handler) { productPurchased -= handler; }
    public void addProductPurchaseConfirmedEvent(Action<TransactionRecord> handler) { productPurchaseConfirmed += handler; }
    public void removeProductPurchaseConfirmedEvent(Action<TransactionRecord> handler) { productPurchaseConfirmed -= handler; }
    public void restoreCompletedTransactionFailedEvent(Action<string> handler) { restoreTransactionsFailed += handler; }
    public void removeCompletedTransactionFailedEvent(Action<string> handler) { restoreTransactionsFailed -= handler; }
    public void addProductPurchaseDeferredEvent(Action<string> handler) { productPurchaseDeferred += handler; }
    public void removeProductPurchaseDeferredEvent(Action<string> handler) { productPurchaseDeferred -= handler; }
}
