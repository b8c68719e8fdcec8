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

		/// <summary>
		/// Version code; the app version is kept in Port.
		/// </summary>
		public int Value { get { return Port; } }

		/// <summary>
		/// Version name; the app version is kept in Host.
		/// </summary>
		public string Name { get { return Host; } }

		#endregion
	}
}
