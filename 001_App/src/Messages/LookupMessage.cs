namespace Messages
{
	using System;
	using Logging;

	/// <summary>
	/// Callback receives Key back together with the contact id found for it.
	/// </summary>
	public sealed class LookupMessage : MessageBase<LookupMessage>
	{
		public Action<String, String> Callback;
		public String Key;
	}
}
