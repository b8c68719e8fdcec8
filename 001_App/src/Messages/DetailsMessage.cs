namespace Messages
{
	using System;
	using Archive;
	using Logging;

	/// <summary>
	/// Scope, Key and Label load account details, which are passed to Callback.
	/// </summary>
	public sealed class DetailsMessage : MessageBase<DetailsMessage>
	{
		public Action<SyncOptions> Callback;
		public String Scope;
		public String Key;
		public String Label;
	}
}
