namespace Archive
{
	/// <summary>
	/// Source of a producer effect. 0 means not evaluated yet; only effects with a set source are
	/// announced.
	/// </summary>
	public enum SourceInfo
	{
		mP = 1,
		mp
	}
}
