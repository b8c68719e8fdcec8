/*
 * Serves message catalogues from byte blobs registered per culture. AddCatalogBytes stores the raw
 * data, and LoadCatalog parses the blob for one culture into a MessageCatalog that maps each key
 * to its message forms. Parsing the invariant culture also fills defaultMessages, the
 * key-to-fallback map that GetMessages returns.
 */
namespace Sessions 
{
	using System;
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using System.Globalization;
	using Algorithms;
	using App.Threading;
	using Text2;
	public sealed class LocalizedMessageCatalog : IResourceSource 
	{
		/// <summary>
		/// Registering the same culture twice throws, because Dictionary.Add rejects duplicate
		/// keys. The invariant name maps straight to CultureInfo.InvariantCulture instead of being
		/// looked up by name.
		/// </summary>
		public void AddCatalogBytes(string cultureName, byte[] data)
		{
			if (Messages2.InvariantCultureName() == cultureName) 
			{
				catalogBytes.Add(CultureInfo.InvariantCulture, data);
			} else 
			{
				catalogBytes.Add(CultureInfo.GetCultureInfo(cultureName), data);
			}
		}

		public string CultureName() {
			return cultureName;
		}
		public void SetCultureName(string value) {
			cultureName = value;
		}

		/// <summary>
		/// An unregistered culture or an empty blob yields an empty catalog rather than an error.
		/// </summary>
		public ResourceCatalog LoadCatalog(CultureInfo culture) 
		{
			MessageCatalog catalog = new MessageCatalog(culture);

			if (catalogBytes.ContainsKey(culture))
			{
				byte[] a = catalogBytes[culture];
				using (Stream s = new MemoryStream(a)) 
				{
					using (BinaryReader r = new BinaryReader(s, Encoding.UTF8))
					{
						if (r.BaseStream.Position != r.BaseStream.Length) 
						{
							// Any first value other than 1 leaves the catalog empty.
							int magic = r.ReadInt32(); // magic

							if (1 == magic)
							{
								// Each record holds a length-prefixed UTF-8 key. For the invariant
								// culture only, a length-prefixed default entry follows. Then come
								// a length-prefixed message and a final length: negative means no
								// plural form, zero means an empty one, otherwise it is the plural
								// text's byte count.
								while (r.BaseStream.Position != r.BaseStream.Length)
								{
									int length = r.ReadInt32();
									byte[] bytes = r.ReadBytes(length);
									string s1 = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

									if (culture == CultureInfo.InvariantCulture) 
									{
										length = r.ReadInt32();
										if (length > 0) 
										{
											// A zero or negative length adds no default entry for
											// this key.
											defaultMessages.Add(s1, Encoding.UTF8.GetString(r.ReadBytes(length)));
										}
									}

									length = r.ReadInt32();
									bytes = r.ReadBytes(length);
									string s2 = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

									length = r.ReadInt32();
									if (length >= 0) {
										string plural = length == 0 ? string.Empty : Encoding.UTF8.GetString(r.ReadBytes(length));
										catalog.AddMessage(s1, new string[] { s2, plural });
									} else {
										catalog.AddMessage(s1, new string[] { s2 });
									}
								}
							}
						}
					}
				}
			}

			return catalog;
		}

		private readonly IDictionary<CultureInfo, byte[]> catalogBytes = new Dictionary<CultureInfo, byte[]>(6);
		private readonly IDictionary<string, string> defaultMessages = new Dictionary<string, string>();

		public IDictionary<string, string> GetMessages()
		{
			// Parses the invariant blob only while the map is empty, so a blob without default
			// entries is parsed again on each call.
			if (0 >= defaultMessages.Count) 
			{
				this.LoadCatalog(CultureInfo.InvariantCulture);
			}
			return defaultMessages;
		}

		private string cultureName;

		public sealed class MessageCatalog : CatalogBase
		{
			private readonly IDictionary<string, IList<string>> messages = new Dictionary<string, IList<string>>();
			public MessageCatalog(CultureInfo culture) : base(culture) { }

			internal void AddMessage(string key, params string[] msgids)
			{
				messages.Add(key, msgids);
			}

			protected override IList<string> FindTranslation(string key, bool ignoreCase)
			{
				// Lookups are exact, because ignoreCase is not used here; a missing key gives
				// null.
				if (!messages.ContainsKey(key)) { return null; }
				return messages[key];
			}

			protected override string FindPluralTranslation(string key, bool ignoreCase)
			{
				// Always null: the plural form, when present, is the second element of the list
				// returned by FindTranslation.
				return null;
			}
		}
	}
}
