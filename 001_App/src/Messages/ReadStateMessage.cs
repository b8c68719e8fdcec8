namespace Messages
{
	using System;
	using Configuration;
	using Logging;

	/// <summary>
	/// Callback receives the resolved account status and its accompanying string.
	/// </summary>
	public sealed class ReadStateMessage : MessageBase<ReadStateMessage>
	{
		public Action<EventKind, String> Callback;
	}
}
