namespace Archive
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using App.Core;
	using Behaviors;
	using Ionic.Zip;

	/// <summary>
	/// Packs a save with its record and settings tags into one zip for a storage, and reads it
	/// back. With encryption asked for and a key in the options, the entries are encrypted with
	/// the first key and the zip comment names its id, so a later read picks the same key.
	/// </summary>
	public static class ArchiveCodec
	{
		const string MetadataEntry = "m";
		const string TagsEntry = "t";
		const string ContentEntry = "c";

		/// <summary>
		/// One save read from a storage. Checksum is computed from the content as read, so it can
		/// be checked against the hash in Metadata.
		/// </summary>
		public sealed class ArchiveItem
		{
			public SettingRecord Metadata;
			public string Checksum;
			public Stream Content;
			public IList<MetadataTag> Tags;
		}

		/// <summary>
		/// Reads the content from its start and sets metadata.Hash to its checksum before packing.
		/// The returned stream is at position 0.
		/// </summary>
		public static Stream CreateArchive(ArchiveOptions settings, SettingRecord metadata, IList<MetadataTag> tags, bool encrypt, Stream content)
		{
			byte[] data = ReadAll(content);
			metadata.Hash = Checksum.Compute(new MemoryStream(data));

			Serializer serializer = new Serializer(null);
			MemoryStream output = new MemoryStream();

			using (ZipFile zip = new ZipFile())
			{
				if (encrypt && settings != null && 0 < settings.GetKeys().Count)
				{
					KeyValuePair<string, string> key = settings.GetKeys()[0];
					zip.Comment = key.Key;
					zip.Encryption = EncryptionAlgorithm.WinZipAes256;
					zip.Password = key.Value;
				}

				zip.AddEntry(MetadataEntry, Encoding.UTF8.GetBytes(serializer.Serialize(metadata)));
				zip.AddEntry(TagsEntry, Encoding.UTF8.GetBytes(serializer.Serialize(new List<MetadataTag>(tags ?? new MetadataTag[0]))));
				zip.AddEntry(ContentEntry, data);
				zip.Save(output);
			}

			output.Position = 0;
			return output;
		}

		/// <summary>
		/// Reads a zip written by CreateArchive. Throws when it is not one or its key is unknown.
		/// </summary>
		public static IEnumerable<ArchiveItem> ReadArchive(ArchiveOptions settings, Stream source)
		{
			Serializer serializer = new Serializer(null);
			ArchiveItem item = new ArchiveItem();

			using (ZipFile zip = ZipFile.Read(source))
			{
				string password = FindPassword(settings, zip.Comment);

				item.Metadata = serializer.DeserializeTyped<SettingRecord>(ReadText(zip[MetadataEntry], password));
				item.Tags = serializer.DeserializeTyped<List<MetadataTag>>(ReadText(zip[TagsEntry], password));
				item.Content = new MemoryStream(ReadEntry(zip[ContentEntry], password));
				item.Checksum = Checksum.Compute(item.Content);
				item.Content.Position = 0;
			}

			return new List<ArchiveItem> { item };
		}

		static string FindPassword(ArchiveOptions settings, string keyId)
		{
			if (string.IsNullOrEmpty(keyId) || null == settings)
				return null;

			foreach (KeyValuePair<string, string> key in settings.GetKeys())
			{
				if (key.Key == keyId)
					return key.Value;
			}

			throw new InvalidDataException(keyId);
		}

		static string ReadText(ZipEntry entry, string password)
		{
			return Encoding.UTF8.GetString(ReadEntry(entry, password));
		}

		static byte[] ReadEntry(ZipEntry entry, string password)
		{
			if (null == entry)
				throw new InvalidDataException();

			using (Stream reader = entry.UsesEncryption ? entry.OpenReader(password) : entry.OpenReader())
				return ReadAll(reader);
		}

		static byte[] ReadAll(Stream source)
		{
			if (source.CanSeek)
				source.Position = 0;

			MemoryStream copy = new MemoryStream();
			source.CopyTo(copy);
			return copy.ToArray();
		}
	}
}
