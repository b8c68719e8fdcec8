namespace Archive
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Core;

	/// <summary>
	/// Loads the named entries of a save into a context. Returns false when nothing was loaded.
	/// </summary>
	public interface IEntryReader : IDisposable
	{
		bool LoadSettings(ObjectContext context, IEnumerable<KeyValuePair<string, Stream>> entries);
	}
}
