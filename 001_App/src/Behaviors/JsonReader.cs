namespace Behaviors {
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// Parses the text <see cref="JsonSerializer" /> writes. Objects become
	/// <see cref="App.Threading.Section" />s, lists <see cref="Logging.JsonArray" />s, whole numbers
	/// Int64, other numbers Double, and the TrueText, FalseText and NullText words true, false and
	/// null.
	/// </summary>
	internal sealed class JsonReader {
		private const string UnexpectedCharacter = "Unexpected character '{0}' at {1}";
		private const string UnknownWord = "Unknown word '{0}' at {1}";

		private readonly string input;
		private readonly CultureInfo numberCulture;
		private readonly StringBuilder buffer = new StringBuilder();
		private int position;

		/// <summary>
		/// Creates a reader over the text
		/// </summary>
		/// <param name="input">Text to parse</param>
		/// <param name="invariantNumbers">Parse numbers with the invariant culture rather than the
		/// current one</param>
		public JsonReader(string input, bool invariantNumbers) {
			this.input = input ?? string.Empty;
			this.numberCulture = invariantNumbers ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
		}

		/// <summary>
		/// Parses the whole text as one value. Only blanks may follow it.
		/// </summary>
		/// <returns>The value</returns>
		public object Parse() {
			position = 0;
			object value = ReadValue();
			SkipBlanks();
			if (position < input.Length) {
				throw Unexpected();
			}
			return value;
		}

		private object ReadValue() {
			SkipBlanks();
			if (position == input.Length) {
				throw new Algorithms.PageFormatException(Text2.Messages2.UnexpectedEndOfInput());
			}
			char c = input[position];
			if (c == '{') {
				return ReadObject();
			}
			if (c == '[') {
				return ReadArray();
			}
			if (c == '"') {
				return ReadString();
			}
			if (c == '-' || char.IsDigit(c)) {
				return ReadNumber();
			}
			if (char.IsLetter(c)) {
				return ReadWord();
			}
			throw Unexpected();
		}

		/// <summary>
		/// The section's Name is its own text, braces included, so it can be parsed again by
		/// itself. A repeated key keeps the last value.
		/// </summary>
		private App.Threading.Section ReadObject() {
			int start = position;
			App.Threading.Section section = new App.Threading.Section();
			position++;
			SkipBlanks();
			if (Peek() == '}') {
				position++;
			} else {
				while (true) {
					SkipBlanks();
					if (Peek() != '"') {
						throw Unexpected();
					}
					string key = ReadString();
					SkipBlanks();
					if (Peek() != ':') {
						throw Unexpected();
					}
					position++;
					section[key] = ReadValue();
					SkipBlanks();
					char next = Peek();
					position++;
					if (next == '}') {
						break;
					}
					if (next != ',') {
						position--;
						throw Unexpected();
					}
				}
			}
			section.Name = input.Substring(start, position - start);
			return section;
		}

		private Logging.JsonArray ReadArray() {
			Logging.JsonArray array = new Logging.JsonArray();
			position++;
			SkipBlanks();
			if (Peek() == ']') {
				position++;
				return array;
			}
			while (true) {
				array.Add(ReadValue());
				SkipBlanks();
				char next = Peek();
				position++;
				if (next == ']') {
					return array;
				}
				if (next != ',') {
					position--;
					throw Unexpected();
				}
			}
		}

		/// <summary>
		/// Starts on the opening quote and ends after the closing one. Escapes are those
		/// <see cref="JsonSerializer" /> writes, plus \/.
		/// </summary>
		private string ReadString() {
			buffer.Length = 0;
			position++;
			while (position < input.Length) {
				char c = input[position++];
				if (c == '"') {
					return buffer.ToString();
				}
				if (c != '\\') {
					buffer.Append(c);
					continue;
				}
				if (position == input.Length) {
					break;
				}
				char escaped = input[position++];
				switch (escaped) {
				case 'b':
					buffer.Append('\b');
					break;
				case 'f':
					buffer.Append('\f');
					break;
				case 'n':
					buffer.Append('\n');
					break;
				case 'r':
					buffer.Append('\r');
					break;
				case 't':
					buffer.Append('\t');
					break;
				case 'u':
					if (input.Length - position < 4) {
						position = input.Length;
						break;
					}
					buffer.Append((char)int.Parse(input.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					position += 4;
					break;
				default:
					// \" \\ \/ and any other escaped character stand for themselves.
					buffer.Append(escaped);
					break;
				}
			}
			throw new Algorithms.PageFormatException(Text2.Messages2.UnexpectedEndOfInput());
		}

		/// <summary>
		/// A dot or exponent makes a Double; otherwise an Int64, or a Double when the number does
		/// not fit one.
		/// </summary>
		private object ReadNumber() {
			int start = position;
			bool isFloat = false;
			while (position < input.Length) {
				char c = input[position];
				if (c == '.' || c == 'e' || c == 'E') {
					isFloat = true;
				} else if (c != '-' && c != '+' && !char.IsDigit(c)) {
					break;
				}
				position++;
			}
			string text = input.Substring(start, position - start);
			long whole;
			if (!isFloat && long.TryParse(text, NumberStyles.AllowLeadingSign, numberCulture, out whole)) {
				return whole;
			}
			return double.Parse(text, NumberStyles.Float, numberCulture);
		}

		private object ReadWord() {
			int start = position;
			while (position < input.Length && (char.IsLetterOrDigit(input[position]) || input[position] == '_')) {
				position++;
			}
			string word = input.Substring(start, position - start);
			if (word == Text2.Messages2.TrueText()) {
				return true;
			}
			if (word == Text2.Messages2.FalseText()) {
				return false;
			}
			if (word == Text2.Messages2.NullText()) {
				return null;
			}
			throw new Algorithms.PageFormatException(string.Format(CultureInfo.InvariantCulture, UnknownWord, word, start));
		}

		private void SkipBlanks() {
			while (position < input.Length && char.IsWhiteSpace(input[position])) {
				position++;
			}
		}

		/// <summary>
		/// The character at the cursor, or '\0' at the end of the text.
		/// </summary>
		private char Peek() {
			return position < input.Length ? input[position] : '\0';
		}

		private Algorithms.PageFormatException Unexpected() {
			if (position >= input.Length) {
				return new Algorithms.PageFormatException(Text2.Messages2.UnexpectedEndOfInput());
			}
			return new Algorithms.PageFormatException(string.Format(CultureInfo.InvariantCulture, UnexpectedCharacter, input[position], position));
		}
	}
}
