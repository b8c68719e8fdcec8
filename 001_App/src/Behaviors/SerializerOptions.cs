/*
 * Seven boolean flags, all false by default, that Serializer translates into its writer, reader
 * and converter options; each flag's effect comes from that translation, not from its name, for
 * example SkipNulls sets IncludeUnmarked when writing and turns off StrictTypes when converting.
 */
namespace Behaviors {
	/// <summary>
	/// Options of the <see cref="Serializer" />
	/// </summary>
	public sealed class SerializerOptions {
		private bool skipNulls;
		private bool escapeStrings;
		private bool sortKeys;
		private bool keepComments;
		private bool includeEmpty;
		private bool spaceAroundEquals;
		private bool invariantNumbers;

		public bool SkipNulls {
			get { return this.skipNulls; }
			set { this.skipNulls = value; }
		}

		public bool EscapeStrings {
			get { return escapeStrings; }
			set { escapeStrings = value; }
		}

		public bool SpaceAroundEquals {
			get { return spaceAroundEquals; }
			set { spaceAroundEquals = value; }
		}

		public bool SortKeys {
			get { return sortKeys; }
			set { sortKeys = value; }
		}

		public bool KeepComments {
			get { return keepComments; }
			set { keepComments = value; }
		}

		/// <summary>
		/// Passed as the second argument of every JsonReader that Serializer creates.
		/// </summary>
		public bool InvariantNumbers {
			get { return invariantNumbers; }
			set { invariantNumbers = value; }
		}

		public bool IncludeEmpty {
			get { return includeEmpty; }
			set { includeEmpty = value; }
		}
	}
}
