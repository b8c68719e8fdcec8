/*
 * Splits config text into a flat list of section headers, comments, blank lines and key/value
 * entries. ReadEntries calls ReadEntry, which peeks one token and hands the line to a reader that
 * moves the shared position past what it reads, usually including the newline. ReadToken skips
 * blanks and classifies the next character without consuming it, so Consume or ResetPeek must
 * clear the one-slot peek cache whenever position moves.
 */
namespace Behaviors {
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// Reads sections, comments and key/value entries from config text.
	/// </summary>
	internal sealed class TokenReader {
		private readonly char[] input;
		/// <summary>
		/// Most recently listed entry; a line opening with a quote replaces its value when it is a
		/// key/value entry.
		/// </summary>
		private ConfigEntry lastEntry;
		private int position;

		/// <summary>
		/// Characters allowed in section names besides letters and digits
		/// </summary>
		public ICollection<char> SectionNameChars = new Algorithms.ItemBuffer<char> { '_', '-', '/', ':' };

		/// <summary>
		/// Characters allowed in key names besides letters and digits
		/// </summary>
		public ICollection<char> KeyNameChars = new Algorithms.ItemBuffer<char> { '_', '-', '.' };

		/// <summary>
		/// Scratch space shared by ReadName and ReadUntil; each clears it on entry, so only one may
		/// use it at a time.
		/// </summary>
		private readonly StringBuilder buffer = new StringBuilder();
		private TokenKind peeked = TokenKind.None;

		/// <summary>
		/// Creates a reader over the given characters
		/// </summary>
		/// <param name="input">Text to read</param>
		public TokenReader(char[] input) {
			this.input = input;
		}

		/// <summary>
		/// Reads all entries of the text
		/// </summary>
		/// <returns>Entries in reading order</returns>
		public ICollection<ConfigEntry> ReadEntries() {
			List<ConfigEntry> entries = new List<ConfigEntry>();
			while (position < input.Length) {
				ConfigEntry entry = ReadEntry();
				// A quote line returns lastEntry itself, and the reference check keeps it from
				// being listed twice; null comes back at end of input.
				if (entry != null && !ReferenceEquals(lastEntry, entry)) {
					lastEntry = entry;
					entries.Add(entry);
				}
			}
			return entries;
		}

		private ConfigEntry ReadEntry() {
			TokenKind token = PeekToken(false);
			switch (token) {
			case TokenKind.Semicolon:
				return ReadComment();
			case TokenKind.SectionStart:
				return ReadSection();
			case TokenKind.Newline:
				return ReadBlankLine();
			case TokenKind.End:
				return null;
			case TokenKind.Quote:
				// A line starting with a quote right after a key/value entry sets that entry's
				// value to the quoted text; elsewhere it throws with the position.
				if (lastEntry != null && ConfigEntry.EntryKind.KeyValue == lastEntry.Kind) {
					lastEntry.Value = ReadValue();
					return lastEntry;
				}
				throw new Algorithms.PageFormatException(string.Format(CultureInfo.InvariantCulture, Text2.Messages2.UnexpectedQuote(), position));
			default:
				return ReadKeyValue();
			}
		}

		private ConfigEntry ReadBlankLine() {
			Consume();
			return new ConfigEntry(ConfigEntry.EntryKind.Blank);
		}

		private ConfigEntry ReadComment() {
			Consume();
			return new ConfigEntry(ConfigEntry.EntryKind.Comment, ReadUntil('\n'));
		}

		private ConfigEntry ReadSection() {
			Consume();
			string name = ReadName(']', SectionNameChars);
			// ReadName has passed the closing bracket; only blanks may follow before the line end,
			// so [a] x throws.
			TokenKind next = PeekToken(false);
			if (next == TokenKind.Newline || next == TokenKind.End) {
				Consume();
				return new ConfigEntry(ConfigEntry.EntryKind.Section, name ?? string.Empty);
			}
			throw new Algorithms.PageFormatException(string.Format(Text2.Messages2.InvalidSectionHeader(), name));
		}

		private ConfigEntry ReadKeyValue() {
			// The peek in ReadEntry left a token cached; clearing it lets ReadValue peek again
			// with keywords on once ReadName has passed the equals sign.
			ResetPeek();
			string key = ReadName('=', KeyNameChars);
			object value = ReadValue();
			return new ConfigEntry(ConfigEntry.EntryKind.KeyValue, value, key);
		}

		private object ReadValue() {
			object value;
			// Keywords are matched only here: true and yes give true, false and no give false,
			// null gives null, all lowercase only.
			switch (PeekToken(true)) {
			case TokenKind.Quote:
				Consume();
				value = ReadUntil('"');
				ExpectLineEnd();
				break;
			case TokenKind.True:
				Consume();
				value = true;
				ExpectLineEnd();
				break;
			case TokenKind.False:
				Consume();
				value = false;
				ExpectLineEnd();
				break;
			case TokenKind.Null:
				Consume();
				value = null;
				ExpectLineEnd();
				break;
			case TokenKind.Newline:
				Consume();
				value = string.Empty;
				break;
			case TokenKind.Number:
				ResetPeek();
				value = ReadNumber();
				ExpectLineEnd();
				break;
			default:
				// Anything else is the rest of the line, escapes decoded and trimmed: x = hello
				// world gives hello world, and 12 34 is a string since ReadToken rejects digits
				// after a space.
				ResetPeek();
				value = ReadUntil('\n').Trim();
				break;
			}
			return value;
		}

		private void ExpectLineEnd() {
			ResetPeek();
			TokenKind next = PeekToken(false);
			if (next == TokenKind.Newline || TokenKind.End == next) {
				Consume();
				return;
			}
			throw new Algorithms.PageFormatException(string.Format(CultureInfo.InvariantCulture, Text2.Messages2.ExpectedLineEnd(), position));
		}

		private TokenKind PeekToken(bool matchKeywords = true) {
			// A cached token is returned whatever matchKeywords is, so the flag only counts on the
			// first peek after a reset.
			if (peeked != TokenKind.None) {
				return peeked;
			}
			return peeked = ReadToken(ref position, input, matchKeywords);
		}

		private void ResetPeek() {
			peeked = TokenKind.None;
		}

		private void Consume() {
			peeked = TokenKind.None;
			position++;
		}

		private static TokenKind ReadToken(ref int index, char[] chars, bool matchKeywords) {
			if (index == chars.Length) {
				return TokenKind.End;
			}

			// Skip spaces, tabs and carriage returns
			while (index < chars.Length) {
				char blank = chars[index];
				if (blank != ' ' && blank != '\t' && blank != '\r') {
					break;
				}
				index++;
			}
			if (index == chars.Length) {
				return TokenKind.End;
			}

			char current = chars[index];
			switch (current) {
			case '\n':
				return TokenKind.Newline;
			case ';':
				return TokenKind.Semicolon;
			case '[':
				return TokenKind.SectionStart;
			case ']':
				return TokenKind.SectionEnd;
			case '"':
				return TokenKind.Quote;
			case '=':
				return TokenKind.Equals;
			case '+':
			case '-':
			case '.':
			case '0':
			case '1':
			case '2':
			case '3':
			case '4':
			case '5':
			case '6':
			case '7':
			case '8':
			case '9': {
				// Scans to the line end without moving index, allowing digits, one dot, an e after
				// the dot with a character between, a sign right after the e, and trailing blanks;
				// 42 and 3.5e-2 are numbers, 1e5 and 4x are not.
				bool isNumber = true;
				int dotIndex = 0;
				int exponentIndex = 0;
				bool seenSpace = false;
				char last = current;
				for (int i = index + 1; i <= chars.Length; i++) {
					isNumber = false;
					char next = i < chars.Length ? chars[i] : '\n';
					if ('\n' == next) {
						// The number must end in a digit, or in a dot with a digit just before it.
						isNumber = char.IsDigit(last) || ('.' == last && 0 < dotIndex && char.IsDigit(chars[dotIndex - 1]));
						break;
					}
					if (!char.IsDigit(next)) {
						if ('.' == next && dotIndex == 0) {
							last = next;
							dotIndex = i;
						} else if ('e' == char.ToLower(next) && exponentIndex == 0 && 0 < dotIndex && dotIndex + 2 <= i) {
							last = next;
							exponentIndex = i;
						} else {
							if (('-' == next || '+' == next) && exponentIndex == i - 1) {
								last = next;
								continue;
							}
							if (!char.IsWhiteSpace(next)) {
								break;
							}
							seenSpace = true;
						}
					} else {
						last = next;
						if (seenSpace) {
							break;
						}
					}
				}
				if (isNumber) {
					return TokenKind.Number;
				}
				// A failed scan falls to keyword matching, which never matches a digit, sign or
				// dot, so the result is Word.
				break;
			}
			}

			if (matchKeywords) {
				switch (current) {
				case 'f':
					if (MatchWord(chars, ref index, 'a', 'l', 's', 'e')) {
						return TokenKind.False;
					}
					break;
				case 't':
					if (MatchWord(chars, ref index, 'r', 'u', 'e')) {
						return TokenKind.True;
					}
					break;
				case 'y':
					if (MatchWord(chars, ref index, 'e', 's')) {
						return TokenKind.True;
					}
					break;
				case 'n':
					if (MatchWord(chars, ref index, 'u', 'l', 'l')) {
						return TokenKind.Null;
					}
					if (MatchWord(chars, ref index, 'o')) {
						return TokenKind.False;
					}
					break;
				}
			}
			return TokenKind.Word;
		}

		/// <summary>
		/// sequence holds the letters after chars[index]. It matches only when nothing but spaces,
		/// tabs or carriage returns follow the word before a newline or the end of input, so
		/// "trueish" is not true. On a match, index moves by
		/// sequence.Length onto the last letter, and one Consume passes the word.
		/// </summary>
		private static bool MatchWord(char[] chars, ref int index, params char[] sequence) {
			int current = index;
			if (chars.Length <= current + sequence.Length) {
				return false;
			}
			for (int i = 1; i <= sequence.Length; i++) {
				if (chars[++current] != sequence[i - 1]) {
					return false;
				}
			}
			int after = current + 1;
			while (after < chars.Length && (chars[after] == ' ' || chars[after] == '\t' || chars[after] == '\r')) {
				after++;
			}
			if (chars.Length == after || chars[after] == '\n') {
				index += sequence.Length;
				return true;
			}
			return false;
		}

		private object ReadNumber() {
			// Takes the run of digits, dots, signs and e or E from position; trailing blanks are
			// left for ExpectLineEnd.
			int start = position;
			bool isFloat = false;
			while (position != input.Length) {
				char c = input[position];
				if ((c < '0' || c > '9') && c != '.' && c != '-' && c != '+' && c != 'e' && c != 'E') {
					break;
				}
				if (c == '.' || c == 'e' || c == 'E') {
					isFloat = true;
				}
				position++;
			}
			string text = new string(input, start, position - start);
			// A dot or exponent gives a double parsed with the invariant culture, so 2.5 reads the
			// same in every locale; otherwise a long.
			if (isFloat) {
				return double.Parse(text, NumberFormatInfo.InvariantInfo);
			}
			return ParseInteger(text);
		}

		private long ParseInteger(string text) {
			// Sign characters set the sign for the whole value and the last one wins: -42 gives
			// -42, +7 gives 7.
			long result = 0L;
			bool negative = false;
			foreach (char c in text) {
				if (c == '-') {
					negative = true;
				} else if (c == '+') {
					negative = false;
				} else {
					result *= 10L;
					result += c - '0';
				}
			}
			if (!negative) {
				return result;
			}
			return -result;
		}

		private string ReadName(char terminator, ICollection<char> allowedChars) {
			// The first kept character must be a letter; later ones may be letters, digits, spaces
			// or allowedChars, so a tab inside throws. Trailing spaces are trimmed: my key = gives
			// my key.
			buffer.Length = 0;
			while (position < input.Length) {
				char c = input[position++];
				if (c == terminator) {
					return buffer.ToString().TrimEnd();
				}
				if (buffer.Length != 0 || !char.IsWhiteSpace(c)) {
					if (buffer.Length == 0 && !char.IsLetter(c)) {
						throw new Algorithms.PageFormatException(Text2.Messages2.NameStartError());
					}
					if (c != ' ' && 0 < buffer.Length && !char.IsLetterOrDigit(c) && !allowedChars.Contains(c)) {
						throw new Algorithms.PageFormatException(Text2.Messages2.InvalidNameChar());
					}
					buffer.Append(c);
				}
			}
			throw new Algorithms.PageFormatException(Text2.Messages2.UnexpectedEndOfInput());
		}

		private string ReadUntil(char terminator) {
			// Plain runs are copied straight from input, and buffer is used only once an escape
			// appears; with no escapes the result is a single substring.
			buffer.Length = 0;
			int runStart = -1;
			int endOffset = -1;
			while (position < input.Length) {
				char c = input[position++];
				bool atEnd = position == input.Length;
				if (c == terminator || atEnd) {
					if (c == terminator) {
						endOffset = -1;
					} else if (atEnd) {
						endOffset = 0;
						if (runStart == -1) {
							runStart = position - 1;
						}
					}
					if (runStart == -1) {
						break;
					}
					if (buffer.Length == 0) {
						return new string(input, runStart, position - runStart + endOffset);
					}
					buffer.Append(input, runStart, position - runStart + endOffset);
					break;
				}
				if (c != '\\') {
					if (runStart == -1) {
						runStart = position - 1;
					}
				} else {
					if (runStart != -1) {
						buffer.Append(input, runStart, position - runStart - 1);
						runStart = -1;
					}
					switch (input[position++]) {
					case '"':
						buffer.Append('"');
						continue;
					case '\\':
						buffer.Append('\\');
						continue;
					case '/':
						buffer.Append('/');
						continue;
					case 'b':
						buffer.Append('\b');
						continue;
					case 'f':
						buffer.Append('\f');
						continue;
					case 'n':
						buffer.Append('\n');
						continue;
					case 'r':
						buffer.Append('\r');
						continue;
					case 't':
						buffer.Append('\t');
						continue;
					case 'u':
						break;
					// An escaped newline is dropped; when reading to the line end, position steps
					// back so that newline still ends the value.
					case '\n':
						if ('\n' == terminator) {
							position--;
						}
						continue;
					default:
						continue;
					}
					int remaining = input.Length - position;
					if (remaining >= 4) {
						uint code = ParseHex(input[position], input[position + 1], input[position + 2], input[position + 3]);
						buffer.Append((char)code);
						position += 4;
					}
				}
			}
			return buffer.ToString();
		}

		private uint ParseHex(char first, char second, char third, char fourth) {
			// Each digit is weighted by its place value, so 004A gives 4 times 16 plus 10, which
			// is 74; a character that is not hex counts as 0.
			uint value1 = HexDigit(first, 4096u);
			uint value2 = HexDigit(second, 256u);
			uint value3 = HexDigit(third, 16u);
			uint value4 = HexDigit(fourth, 1u);
			return value1 + value2 + value3 + value4;
		}

		private uint HexDigit(char digit, uint factor) {
			uint value = 0u;
			if (digit >= '0' && digit <= '9') {
				value = (digit - 48u) * factor;
			} else if (digit >= 'A' && digit <= 'F') {
				value = (digit - 65u + 10u) * factor;
			} else if (digit >= 'a' && digit <= 'f') {
				value = (digit - 97u + 10u) * factor;
			}
			return value;
		}

		private enum TokenKind {
			/// <summary>
			/// None marks an empty peek cache; SectionEnd and Equals have no branch in ReadEntry,
			/// whose default sends such a line to ReadKeyValue.
			/// </summary>
			None = -1,
			Newline = 0,
			Semicolon = 1,
			SectionStart = 2,
			SectionEnd = 3,
			Equals = 4,
			Quote = 5,
			Number = 6,
			True = 7,
			False = 8,
			Null = 9,
			Word = 10,
			End = 11,
		}
	}
}
