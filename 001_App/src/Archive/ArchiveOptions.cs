namespace Archive
{
	using System.Collections.Generic;
	using Life.Model;

	/// <summary>
	/// Settings shared by the archive and its storages: the app version a save may not exceed,
	/// how many saves the history keeps, and the encryption keys by id (first added is used to
	/// write, all are tried to read).
	/// </summary>
	public sealed class ArchiveOptions
	{
		public int FormatVersion;

		public long MaxRetries = 3;

		/// <summary>
		/// The setting whose value labels each save, so saves of different accounts can be told apart.
		/// </summary>
		public Setting AccountSetting = Setting.AccountId;

		readonly List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();

		public ArchiveOptions(int formatVersion)
		{
			FormatVersion = formatVersion;
		}

		public void AddKey(string keyId, string key)
		{
			keys.Add(new KeyValuePair<string, string>(keyId, key));
		}

		public IList<KeyValuePair<string, string>> GetKeys()
		{
			return keys;
		}
	}
}
