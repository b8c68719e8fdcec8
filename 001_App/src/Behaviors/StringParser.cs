namespace Behaviors {
	/// <summary>
	/// Reader half of a converter pair registered with <see cref="Serializer.RegisterConverter" />:
	/// turns the string written by the <see cref="ValueConverter2" /> back into a value.
	/// </summary>
	/// <param name="value">The string read</param>
	/// <returns>The value</returns>
	public delegate object StringParser(string value);
}
