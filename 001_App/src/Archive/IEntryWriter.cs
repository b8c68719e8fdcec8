namespace Archive
{
	using System;
	using System.Collections;
	using System.IO;

	/// <summary>
	/// Writes the items of one container into a stream that becomes one entry of a save.
	/// </summary>
	public interface IEntryWriter : IDisposable
	{
		Stream Serialize(IList items);
	}
}
