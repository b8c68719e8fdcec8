namespace App.Scenery
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Archive;
	using Configuration;
	using Sessions;

	/// <summary>
	/// Saves kept on the game server, one per account, sent and fetched through the Channel. The
	/// server keeps no backups, so Backup and Clear do nothing and TryOpen finds nothing.
	/// </summary>
	public sealed class RemoteStorage : StorageProvider
	{
		readonly Channel channel;
		readonly string key = Text2.Messages2.qW();
		ArchiveOptions settings;

		public RemoteStorage(Channel channel)
		{
			this.channel = channel;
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
		/// Reports an empty list when there is no channel, the server has no save or the reply is
		/// not a save.
		/// </summary>
		public override void Download(Action<IEnumerable<ISyncFile>> asyncResult)
		{
			List<ISyncFile> files = new List<ISyncFile>(1);
			Stream content;
			string contentType;

			if (null != channel)
			{
				channel.Download(key, 0L, out content, out contentType);

				if (null != content)
				{
					try
					{
						foreach (ArchiveCodec.ArchiveItem item in ArchiveCodec.ReadArchive(settings, content))
							files.Add(new ProviderState(0) { Metadata = item.Metadata, Path = item.Checksum, Content = item.Content, Tags = item.Tags });
					}
					catch (Exception)
					{
					}
				}
			}

			asyncResult(files);
		}

		/// <summary>
		/// Channel.Upload returns Failed once the server has taken the file (see Channel.Upload).
		/// </summary>
		public override void Upload(Stream source, SettingRecord metadata, IList<MetadataTag> tags, Action<bool, IStorage, ISyncFile> asyncResult)
		{
			ProviderState state = null;

			if (null != channel)
			{
				Stream archive = ArchiveCodec.CreateArchive(settings, metadata, tags, true, source);

				if (EventKind.Failed == channel.Upload(key, archive, metadata.Version, null))
				{
					source.Position = 0;
					state = new ProviderState(0) { Metadata = metadata, Path = metadata.Hash, Content = source, Tags = tags };
				}
			}

			asyncResult(null != state, this, state);
		}

		public override void Clear()
		{
		}

		public override void Backup(IEnumerable<SyncEntry> blocks, params string[] subfolders)
		{
		}

		public override bool TryOpen(out Stream result, out SerializationFormat format, params string[] subfolders)
		{
			result = null;
			format = SerializationFormat.Binary;
			return false;
		}
	}
}
