namespace Messages
{
	using System;
	using Logging;

	/// <summary>
	/// Sent as a social connect, with Tag passed last, after Key and Value.
	/// </summary>
	public sealed class SaveMessage : MessageBase<SaveMessage>
	{
		public String Key;
		public String Tag;
		public String Value;
	}
}
