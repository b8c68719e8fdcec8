/*
 * Adds ProductId and a nullable Amount; SendPurchase sends each only when set.
 */
namespace Sessions
{
	public sealed class PurchaseInfo : Core.ResultBase
	{
		#region fields

		public string ProductId;

		public long? Amount;

		#endregion
	}
}
