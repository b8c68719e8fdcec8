namespace Messages
{
	using Configuration;
	using Logging;

	/// <summary>
	/// Hands Selection to the account session's state object.
	/// </summary>
	public sealed class SelectionMessage : MessageBase<SelectionMessage>
	{
		public INamed Selection;
	}
}
