namespace Messages
{
	using Logging;
	using Nodes;

	/// <summary>
	/// Requests attaching Child under Parent in the session's element registry.
	/// </summary>
	public sealed class MoveNodeMessage : MessageBase<MoveNodeMessage>
	{
		public GroupRecord Parent;
		public TimedRecord Child;
	}
}
