namespace Archive
{
	/// <summary>
	/// Purchase state handed to the delivery validator. Purchased, Cancelled and Refunded are 0, 1
	/// and 2, the purchase states the Google receipt carries and casts to this type.
	/// </summary>
	public enum PriceTier
	{
		Purchased,
		Cancelled,
		Refunded,
		Success,
		lI
	}
}
