namespace Behaviors {
	/// <summary>
	/// How strictly <see cref="JsonMemberAttribute" /> members must appear in the text that is read.
	/// A member that breaks its mode makes the reader throw Algorithms.PageFormatException.
	/// </summary>
	public enum RequiredMode {
		/// <summary>
		/// May be absent, and may be null.
		/// </summary>
		Default = 0,

		/// <summary>
		/// Must be present and not null.
		/// </summary>
		Always = 1,

		/// <summary>
		/// Must be present, and may be null.
		/// </summary>
		cO = 2,

		/// <summary>
		/// May be absent, but must not be null when present.
		/// </summary>
		cn = 3,

		/// <summary>
		/// May be absent, and may be null, like Default.
		/// </summary>
		cN = 4,
	}
}
