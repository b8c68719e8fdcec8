// Stands in for Prime31's GoogleIab (Google Play in-app billing calls), reshaped as the code calls
// it. There is no billing service here: each call is answered on a later frame, through every
// live GoogleIABManager, with billing not supported or the request failed. Nothing is bought.
using System;

public static class GoogleIab
{
    private const string NotSupported = "Billing is not supported on this device";

    public static void EnableLogging(bool shouldEnable)
    {
    }

    public static void Init(string publicKey)
    {
        Answer(m => m.billingNotSupported(NotSupported));
    }

    public static void QueryInventory(string[] skus)
    {
        Answer(m => m.queryInventoryFailed(NotSupported));
    }

    public static void PurchaseProduct(string sku, string developerPayload)
    {
        Answer(m => m.purchaseFailed(NotSupported));
    }

    public static void ConsumeProduct(string sku)
    {
        Answer(m => m.consumePurchaseFailed(NotSupported));
    }

    public static void ConsumeProducts(string[] skus)
    {
        Answer(m => m.consumePurchaseFailed(NotSupported));
    }

    public static void UnbindService()
    {
    }

    private static void Answer(Action<GoogleIABManager> message)
    {
        foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(GoogleIABManager)))
        {
            GoogleIABManager manager = (GoogleIABManager)found;
            manager.Answer(() => message(manager));
        }
    }
}
