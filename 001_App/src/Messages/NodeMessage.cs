namespace Messages
{
	using Logging;
	using Core;
	using Nodes;

	/// <summary>
	/// Asks the registry to apply Parameters as a style to Node.
	/// </summary>
	public sealed class NodeMessage : MessageBase<NodeMessage>
	{
		public TimedRecord Node;
		public Quality Parameters;
	}
}
