namespace FacebookIntegration
{
	/// <summary>
	/// Kind of a transaction record, parsed from its number. No named values are used.
	/// </summary>
	public enum RecordKind
	{
	}
}
