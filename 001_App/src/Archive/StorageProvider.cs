namespace Archive
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// Storage place of a SettingsArchive. GetCount is how many times Download calls back for one
	/// request.
	/// </summary>
	public abstract class StorageProvider : IStorage
	{
		public abstract void Download(Action<IEnumerable<ISyncFile>> asyncResult);

		public abstract void Upload(Stream source, SettingRecord metadata, IList<MetadataTag> tags, Action<bool, IStorage, ISyncFile> asyncResult);

		public abstract int GetCount();

		public abstract void Configure(ArchiveOptions settings);

		/// <summary>
		/// Removes the stored saves of this place, but not its backups.
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Copies the given entries into the backup folder named by subfolders.
		/// </summary>
		public abstract void Backup(IEnumerable<SyncEntry> blocks, params string[] subfolders);

		/// <summary>
		/// Opens the newest save in the backup folder named by subfolders. False when there is none.
		/// </summary>
		public abstract bool TryOpen(out Stream result, out SerializationFormat format, params string[] subfolders);
	}
}
