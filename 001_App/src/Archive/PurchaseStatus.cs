namespace Archive
{
	/// <summary>
	/// Result of a store request. Success is 200, so the SMS store can pass its HTTP-like status
	/// straight through a cast.
	/// </summary>
	public enum PurchaseStatus
	{
		Error,
		Failed,
		Busy,
		Invalid,
		NoProducts,
		UnableToFetchData,
		ConflictOccurred,
		InvalidOrNoProductId,
		lK,
		lk,
		lM,
		Success = 200
	}
}
