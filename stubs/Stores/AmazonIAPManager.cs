// Stands in for Prime31's AmazonIAPManager (Amazon in-app purchase events), reshaped as the code
// calls it: a method adds each handler and a remove… method takes it off. It is part of App
// because the events carry the project's FacebookIntegration records. The Amazon store reaches
// the device through the project's AndroidUnlockBridge, which does nothing off a device, so no
// event ever fires and nothing is bought or delivered.
using System;
using System.Collections.Generic;
using FacebookIntegration;
using Prime31;

public class AmazonIAPManager : AbstractManager
{
    private Action<List<string>, List<InAppProduct>> itemDataReceived;
    private Action enablingPurchaseResponse;
    private Action<InAppProduct> purchasedItemResponse;
    private Action<string> purchaseUpdatesResponse;
    private Action<List<string>, List<SmsMessage>> requestedItemData;
    private Action verifyPurchaseResponse;
    private Action<string> verifyPurchaseReceipt;

    public void appReceivedDGuideData(Action<List<string>, List<InAppProduct>> handler) { itemDataReceived += handler; }
    public void removeAppReceivedDGuideData(Action<List<string>, List<InAppProduct>> handler) { itemDataReceived -= handler; }
    public void appReceivedEnablingPurchaseForDGuideUserResponse(Action handler) { enablingPurchaseResponse += handler; }
    public void removeAppReceivedEnablingPurchaseForDGuideUserResponse(Action handler) { enablingPurchaseResponse -= handler; }
    public void sdkReceivedPurchasedItemResponse(Action<InAppProduct> handler) { purchasedItemResponse += handler; }
    public void removeSdkReceivedPurchasedItemResponse(Action<InAppProduct> handler) { purchasedItemResponse -= handler; }
    public void sdkReceivedPurchaseUpdatesResponse(Action<string> handler) { purchaseUpdatesResponse += handler; }
    public void removeSdkReceivedPurchaseUpdatesResponse(Action<string> handler) { purchaseUpdatesResponse -= handler; }
    public void sdkReceivedRequestedItemData(Action<List<string>, List<SmsMessage>> handler) { requestedItemData += handler; }
    public void removeSdkReceivedRequestedItemData(Action<List<string>, List<SmsMessage>> handler) { requestedItemData -= handler; }
    public void appReceivedVerifyDGuidePurchaseResponse(Action handler) { verifyPurchaseResponse += handler; }
    public void removeAppReceivedVerifyDGuidePurchaseResponse(Action handler) { verifyPurchaseResponse -= handler; }
    public void appReceivedVerifyDGuidePurchaseResponse(Action<string> handler) { verifyPurchaseReceipt += handler; }
    public void removeAppReceivedVerifyDGuidePurchaseResponse(Action<string> handler) { verifyPurchaseReceipt -= handler; }
}
