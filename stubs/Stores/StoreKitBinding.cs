// Stands in for Prime31's StoreKitBinding (iOS in-app purchases). There is no App Store here:
// payments can't be made.
public static class StoreKitBinding
{
    public static bool canMakePayments()
    {
        return false;
    }
}
