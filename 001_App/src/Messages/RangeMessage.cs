namespace Messages
{
	using Logging;

	/// <summary>
	/// Start and Length are passed unchanged to RequestStatus.
	/// </summary>
	public sealed class RangeMessage : MessageBase<RangeMessage>
	{
		public int Start;
		public int Length;
	}
}
