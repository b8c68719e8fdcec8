/// <summary>
/// Names shared between views and their data sets. Each value is its own member name, except the
/// migration window's keys, which are the names its mediator (App.Scenes.RewardActionFlow) writes.
/// </summary>
public static class Constant
{
    /// <summary>
    /// Keys of the custom data passed to a view.
    /// </summary>
    public static class Intercommunication
    {
        public const string QUANTITY = nameof(QUANTITY);
        public static readonly string REGISTER = Text2.Messages2.MigrationStateKey();
        public static readonly string UPLOAD = Text2.Messages2.EventKindKey();
        public static readonly string EMAIL = Text2.Messages2.ResultKey();
        public const string TOTAL_REGION_CURRENCY_PURCHASE_COST = nameof(TOTAL_REGION_CURRENCY_PURCHASE_COST);
        public const string IAB_ADD_ON_SKU = nameof(IAB_ADD_ON_SKU);
    }
}
