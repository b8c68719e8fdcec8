namespace Behaviors {
	using System.Text;

	/// <summary>
	/// Text helpers for formatting serialized strings.
	/// </summary>
	internal static class TextFormatter {
		/// <summary>
		/// Appends <see cref="IndentUnit" /> <c>N</c> times to a string builder.
		/// </summary>
		/// <param name="stringBuilder">Target object</param>
		/// <param name="indentLevel">Number of indents</param>
		public static void AppendIndent(StringBuilder stringBuilder, int indentLevel) {
			while (indentLevel > 0) {
				stringBuilder.Append(IndentUnit);
				indentLevel--;
			}
		}

		/// <summary>
		/// Returns whether the character at the index is escaped, i.e. preceded by an
		/// odd number of backslashes.
		/// </summary>
		/// <param name="stringBuilder">Input</param>
		/// <param name="index">Index at which to check escape char.</param>
		/// <returns></returns>
		public static bool IsEscaped(StringBuilder stringBuilder, int index) {
			// Counts backslashes before index. For example, in a\" the quote is escaped (one
			// backslash), and in a\\" it is not (two).
			var skipEscapeChar = false;
			while (index > 0 && stringBuilder[--index] == '\\') {
				skipEscapeChar = !skipEscapeChar;
			}
			return skipEscapeChar;
		}

		/// <summary>
		/// Removes whitespaces outside of quotes and puts nested elements on indented lines.
		/// </summary>
		/// <param name="inputString">To be formatted string</param>
		/// <returns>Formatted string</returns>
		public static string Prettify(string inputString) {
			// Whitespace outside quotes is dropped. A newline follows each comma and each opening
			// bracket, and a closing bracket goes on its own line one level up.
			var outputBuilder = new StringBuilder(inputString.Length * 2); // heuristic
			char? quoteType = null;
			var nestedLevel = 0;

			for (var index = 0; index < inputString.Length; index++) {
				var currentCharacter = inputString[index];

				switch (currentCharacter) {
				case '"':
				case '\'':
					outputBuilder.Append(currentCharacter);
					if (quoteType == null) {
						quoteType = currentCharacter;
					} else if (quoteType == currentCharacter) {
						// The quote was appended first, so IsEscaped checks the characters before
						// position Length - 1.
						if (!IsEscaped(outputBuilder, outputBuilder.Length - 1)) {
							quoteType = null;
						}
					}
					break;

				case ',':
					outputBuilder.Append(currentCharacter);
					if (quoteType == null) {
                        outputBuilder.AppendLine();
						AppendIndent(outputBuilder, nestedLevel);
					}
					break;

				case '[':
				case '{':
					outputBuilder.Append(currentCharacter);
					if (quoteType == null) {
                        outputBuilder.AppendLine();
						AppendIndent(outputBuilder, ++nestedLevel);
					}
					break;

				case ']':
				case '}':
					if (quoteType == null) {
                        outputBuilder.AppendLine();
						// AppendIndent writes nothing for zero or negative levels, so extra
						// closing brackets only lose indentation.
						AppendIndent(outputBuilder, --nestedLevel);
						outputBuilder.Append(currentCharacter);
					} else {
						outputBuilder.Append(currentCharacter);
					}
					break;

				case ':':
					if (quoteType == null) {
						outputBuilder.Append(Text2.Messages2.KeySeparator());
					} else {
						outputBuilder.Append(currentCharacter);
					}
					break;

				default:
					if (quoteType != null || !char.IsWhiteSpace(currentCharacter)) {
						outputBuilder.Append(currentCharacter);
					}
					break;
				}
			}

			return outputBuilder.ToString();
		}

		/// <summary>
		/// Public and static, so a change affects every later Prettify call.
		/// </summary>
		public static string IndentUnit = Text2.Messages2.IndentText();
	}
}
