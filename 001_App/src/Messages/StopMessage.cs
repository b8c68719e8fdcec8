namespace Messages
{
	using Logging;

	/// <summary>
	/// Carries no data; handling it writes each document record whose offset is zero or less.
	/// </summary>
	public sealed class StopMessage : MessageBase<StopMessage>
	{
	}
}
