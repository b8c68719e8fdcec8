namespace Messages
{
	using Logging;

	/// <summary>
	/// Asks the document session to load Item and write its record.
	/// </summary>
	public sealed class RefreshMessage : MessageBase<RefreshMessage>
	{
		public Handlers.Structure Item;
	}
}
