namespace Archive
{
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// One stored save: its record, the checksum it was read with, its content and settings tags.
	/// </summary>
	public interface ISyncFile
	{
		SettingRecord Metadata { get; }

		string Path { get; }

		Stream Content { get; }

		IList<MetadataTag> Tags { get; }

		int Index { get; }
	}
}
