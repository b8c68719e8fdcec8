namespace Behaviors {
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// Formats config entries as text lines.
	/// </summary>
	internal sealed class EntryFormatter {
		/// <summary>
		/// Formats an entry as its text line(s).
		/// </summary>
		/// <param name="container">Input</param>
		/// <returns></returns>
		internal static string Format(ConfigEntry container) {
			// Blank entries and any other kind give an empty string.
			var output = string.Empty;
			var key = container.Key;
			var value = container.Value;

			switch (container.Kind) {
			case ConfigEntry.EntryKind.Section:
				output = Text2.Messages2.SectionOpen() + value + Text2.Messages2.SectionClose();
				break;

			case ConfigEntry.EntryKind.Comment:
				output = Text2.Messages2.CommentPrefix() + value;
				break;

			case ConfigEntry.EntryKind.KeyValue:
				var stringBuilder = new StringBuilder();
				var innerVariables = string.Empty;

				// This means that it is an empty kvp with no children or value
				if (value == null) {
					output = key + Text2.Messages2.NullAssignment();
					break;
				}

				if (value is bool) {
					innerVariables = (bool)value ? Text2.Messages2.TrueText() : Text2.Messages2.FalseText();
					output = key + Text2.Messages2.Assignment() + innerVariables;
					break;
				}

				var valueString = container.Value.ToString();

				// This is a multiline string type
				if (-1 < valueString.IndexOf('\n')) {
					// Capacity is only a size hint and does not affect the output.
					stringBuilder.Capacity = key.Length + 6 + valueString.Length * 6;
					// The first line is written with the key, and every later line becomes its own
					// continuation line.
					var lines = valueString.Replace(Text2.Messages2.QuoteText(), Text2.Messages2.EscapedQuoteText()).Split('\n');
					stringBuilder.AppendFormat(Text2.Messages2.QuotedEntryFormat(), key, lines[0]);
					for (var i = 1; i < lines.Length; i++) {
						stringBuilder.AppendFormat(Text2.Messages2.ContinuationFormat(), lines[i]);
					}
					output = stringBuilder.ToString();
					break;
				}

				// Whether we need to use quotes around the string
				bool quotesNeeded;

				// This runs after the multiline check, so a value with a newline is quoted
				// whatever its type.
				if (App.Core.TypeUtil.IsPrimitive(value)) {
					// Primitive values are written without quotes
					quotesNeeded = false;
				} else {
					// Otherwise, quote strings holding whitespace or special characters
					quotesNeeded = -1 < valueString.IndexOfAny(new[] { '\t', ' ', '\\', '"', '[', ']', ';', '=' });
				}

				if (quotesNeeded) {
					output = string.Format(Text2.Messages2.QuotedEntryFormat(), key, valueString.Replace(Text2.Messages2.QuoteText(), Text2.Messages2.EscapedQuoteText()));
				} else {
					// The invariant culture keeps '.' as the decimal separator in every locale.
					output = string.Format(CultureInfo.InvariantCulture, Text2.Messages2.EntryFormat(), key, value);
				}

				break;

			default:
				output = string.Empty;
				break;
			}

			return output;
		}
	}
}
