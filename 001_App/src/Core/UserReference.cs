namespace Core
{
	/// <summary>
	/// Only UserId is read, by SignedApiClient.Identify to build the identity request.
	/// </summary>
	public sealed class UserReference
	{
		#region fields

		/// <summary>
		/// The user id.
		/// </summary>
		public long UserId;

		#endregion
	}
}
