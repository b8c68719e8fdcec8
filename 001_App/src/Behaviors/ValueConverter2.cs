namespace Behaviors {
	/// <summary>
	/// Writer half of a converter pair registered with <see cref="Serializer.RegisterConverter" />:
	/// turns a value into the string that is written, quoted, in its place.
	/// </summary>
	/// <param name="value">The value, never null</param>
	/// <returns>The string to write</returns>
	public delegate string ValueConverter2(object value);
}
