namespace FacebookIntegration
{
	/// <summary>
	/// Response code of a purchase entry, cast from the number under RESPONSE_CODE. No named
	/// values are used.
	/// </summary>
	public enum FacebookIdType
	{
	}
}
