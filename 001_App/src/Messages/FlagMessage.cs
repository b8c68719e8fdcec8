namespace Messages
{
	using System;
	using Logging;

	/// <summary>
	/// Callback receives the result of the account session's TryActivate.
	/// </summary>
	public sealed class FlagMessage : MessageBase<FlagMessage>
	{
		public Action<Boolean> Callback;
	}
}
