namespace FacebookIntegration
{
	/// <summary>
	/// Share target passed to the Android plugin as its int value.
	/// </summary>
	public enum PostDestination
	{
		abH
	}
}
