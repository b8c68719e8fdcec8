namespace Behaviors {
	/// <summary>
	/// One line of config text as <see cref="TokenReader" /> reads it and
	/// <see cref="EntryFormatter" /> writes it.
	/// </summary>
	internal sealed class ConfigEntry {
		private readonly EntryKind kind;
		private readonly string key;
		private object value;

		/// <summary>
		/// Creates an entry
		/// </summary>
		/// <param name="kind">Kind of line</param>
		/// <param name="value">Comment text, section name or value of a key/value entry</param>
		/// <param name="key">Key of a key/value entry</param>
		public ConfigEntry(EntryKind kind, object value = null, string key = null) {
			this.kind = kind;
			this.value = value;
			this.key = key;
		}

		public EntryKind Kind {
			get { return kind; }
		}

		public string Key {
			get { return key; }
		}

		/// <summary>
		/// Settable, because a quoted continuation line replaces the value of the entry before it.
		/// </summary>
		public object Value {
			get { return value; }
			set { this.value = value; }
		}

		public enum EntryKind {
			Blank,
			Comment,
			Section,
			KeyValue,
		}
	}
}
