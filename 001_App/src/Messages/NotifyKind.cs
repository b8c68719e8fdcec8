namespace Messages
{
	/// <summary>
	/// Kind of change an ApplyRequest reports. The value is the weight StoreSession.Process adds to
	/// the pending save count: a save goes out once the count reaches 16384, and 32768 or more
	/// sends at once.
	/// </summary>
	public enum NotifyKind
	{
		Default = 1,
		HG = 16,
		Hh = 256,
		Hi = 4096,
		Currency = 16384,
		FlushAll = 32768
	}
}
