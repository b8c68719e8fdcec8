namespace Core
{
	/// <summary>
	/// Plain holder for connection settings; no field is checked here.
	/// </summary>
	public sealed class ClientSettings
	{
		#region fields

		public string Host;

		public int Port;

		public string ApiKey;

		public string ApiSecret;

		#endregion
	}
}
