namespace Configuration
{
	/// <summary>
	/// The kind ItemSender.Handle compares with QuantifiedNode.GetKind(), which is true while the
	/// node's value is above zero.
	/// </summary>
	public static class ExecutionMode
	{
		/// <summary>
		/// A node with a positive value, still to be executed.
		/// </summary>
		public const bool Execute = true;
	}
}
