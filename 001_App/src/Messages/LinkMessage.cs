namespace Messages
{
	using Logging;
	using Nodes;

	/// <summary>
	/// Links Child under Parent; Parent must be in Owner's GetBonus() collection.
	/// </summary>
	public sealed class LinkMessage : MessageBase<LinkMessage>
	{
		public GroupRecord Parent;
		public TimedRecord Child;
		public Unit Owner;
	}
}
