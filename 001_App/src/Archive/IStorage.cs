namespace Archive
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// A place saves are downloaded from and uploaded to. Both calls report through their
	/// callback, which may run later or on another thread.
	/// </summary>
	public interface IStorage
	{
		void Download(Action<IEnumerable<ISyncFile>> asyncResult);

		void Upload(Stream source, SettingRecord metadata, IList<MetadataTag> tags, Action<bool, IStorage, ISyncFile> asyncResult);
	}
}
