/// <summary>
/// Names shared between views and their data sets. Each value is its own member name.
/// </summary>
public static class Constant
{
    /// <summary>
    /// Keys of the custom data passed to a view.
    /// </summary>
    public static class Intercommunication
    {
        public const string QUANTITY = nameof(QUANTITY);
        public const string REGISTER = nameof(REGISTER);
        public const string UPLOAD = nameof(UPLOAD);
        public const string EMAIL = nameof(EMAIL);
        public const string TOTAL_REGION_CURRENCY_PURCHASE_COST = nameof(TOTAL_REGION_CURRENCY_PURCHASE_COST);
        public const string IAB_ADD_ON_SKU = nameof(IAB_ADD_ON_SKU);
    }
}
