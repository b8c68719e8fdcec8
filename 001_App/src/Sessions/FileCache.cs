namespace Sessions
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using Archive;

	/// <summary>
	/// Saves kept as files in one folder, one ArchiveCodec zip per save named by its record id.
	/// The folder keeps the newest capacity saves; a backup folder gets the newest backupCapacity.
	/// A missing folder holds no saves.
	/// </summary>
	public sealed class FileCache : StorageProvider
	{
		readonly int capacity;
		readonly int backupCapacity;
		readonly string folder;
		ArchiveOptions settings;

		public FileCache(int capacity, int backupCapacity, string[] pathParts)
		{
			this.capacity = capacity;
			this.backupCapacity = backupCapacity;
			folder = Path.Combine(pathParts);
		}

		public override int GetCount()
		{
			return 1;
		}

		public override void Configure(ArchiveOptions settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// Files that do not read as a save are left out.
		/// </summary>
		public override void Download(Action<IEnumerable<ISyncFile>> asyncResult)
		{
			List<ISyncFile> files = new List<ISyncFile>();
			int index = 0;

			foreach (string file in ListSaves(folder))
			{
				ProviderState state = Read(file, index);
				if (null != state)
				{
					files.Add(state);
					index++;
				}
			}

			asyncResult(files);
		}

		public override void Upload(Stream source, SettingRecord metadata, IList<MetadataTag> tags, Action<bool, IStorage, ISyncFile> asyncResult)
		{
			ProviderState state = null;

			try
			{
				Write(folder, metadata, tags, source);
				Trim(folder, capacity);

				state = new ProviderState(0) { Metadata = metadata, Path = metadata.Hash, Content = CopyOf(source), Tags = tags };
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

			asyncResult(null != state, this, state);
		}

		public override void Clear()
		{
			foreach (string file in ListSaves(folder))
				File.Delete(file);
		}

		public override void Backup(IEnumerable<SyncEntry> blocks, params string[] subfolders)
		{
			string target = GetFolder(subfolders);

			foreach (string file in ListSaves(target))
				File.Delete(file);

			int count = 0;
			foreach (SyncEntry block in blocks)
			{
				if (count++ >= backupCapacity)
					break;

				Write(target, block.GetMetadata(), block.GetTags(), block.OpenStream());
			}
		}

		public override bool TryOpen(out Stream result, out SerializationFormat format, params string[] subfolders)
		{
			result = null;
			format = SerializationFormat.Binary;

			List<string> files = ListSaves(GetFolder(subfolders));
			if (0 == files.Count)
				return false;

			ProviderState state = Read(files[0], 0);
			if (null == state)
				return false;

			result = state.Content;
			format = state.Metadata.Format;
			return true;
		}

		string GetFolder(string[] subfolders)
		{
			string path = folder;
			foreach (string subfolder in subfolders)
				path = Path.Combine(path, subfolder);
			return path;
		}

		ProviderState Read(string file, int index)
		{
			try
			{
				using (Stream input = File.OpenRead(file))
				{
					foreach (ArchiveCodec.ArchiveItem item in ArchiveCodec.ReadArchive(settings, input))
						return new ProviderState(index) { Metadata = item.Metadata, Path = item.Checksum, Content = item.Content, Tags = item.Tags };
				}
			}
			catch (Exception)
			{
			}

			return null;
		}

		void Write(string path, SettingRecord metadata, IList<MetadataTag> tags, Stream content)
		{
			Directory.CreateDirectory(path);

			using (Stream archive = ArchiveCodec.CreateArchive(settings, metadata, tags, true, content))
			using (Stream output = File.Create(Path.Combine(path, metadata.Id.ToString(CultureInfo.InvariantCulture))))
				archive.CopyTo(output);
		}

		/// <summary>
		/// Deletes all but the newest count saves.
		/// </summary>
		static void Trim(string path, int count)
		{
			List<string> files = ListSaves(path);
			for (int i = count; i < files.Count; i++)
				File.Delete(files[i]);
		}

		/// <summary>
		/// The save files of a folder, newest (highest id) first.
		/// </summary>
		static List<string> ListSaves(string path)
		{
			List<KeyValuePair<long, string>> saves = new List<KeyValuePair<long, string>>();

			if (Directory.Exists(path))
			{
				foreach (string file in Directory.GetFiles(path))
				{
					long id;
					if (long.TryParse(Path.GetFileName(file), NumberStyles.None, CultureInfo.InvariantCulture, out id))
						saves.Add(new KeyValuePair<long, string>(id, file));
				}
			}

			saves.Sort((a, b) => b.Key.CompareTo(a.Key));
			return saves.ConvertAll(_ => _.Value);
		}

		static Stream CopyOf(Stream source)
		{
			MemoryStream copy = new MemoryStream();
			source.Position = 0;
			source.CopyTo(copy);
			copy.Position = 0;
			return copy;
		}
	}
}
