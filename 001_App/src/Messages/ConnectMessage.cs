namespace Messages
{
	using System;
	using Logging;

	/// <summary>
	/// Saves Source and Destination as account context, with the third argument null.
	/// </summary>
	public sealed class ConnectMessage : MessageBase<ConnectMessage>
	{
		public String Destination;
		public String Source;
	}
}
