// Stands in for MobileAppTracking's MATBinding (install and event measurement). There is no
// tracking service here: it records nothing.
public static class MATBinding
{
    public static void Init(string advertiserId, string conversionKey)
    {
    }

    public static void SetSiteId(string siteId)
    {
    }

    public static void SetEventAttribute1(string value)
    {
    }

    public static void SetEventAttribute2(string value)
    {
    }

    public static void MeasureSession()
    {
    }

    public static void MeasureAction(string eventName)
    {
    }

    public static void MeasureActionWithRefId(string eventName, string refId)
    {
    }

    public static void MeasureActionWithRevenue(string eventName, double revenue, string currencyCode, string refId)
    {
    }

    public static void MeasureActionWithEventItems(string eventName, MATItem[] items, int eventItemCount, string refId, double revenue, string currency, int transactionState, string receipt, string receiptSignature)
    {
    }
}
