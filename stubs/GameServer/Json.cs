// Stands in for the game's server: reads and writes the JSON the game sends and reads. The game's
// serializer (Behaviors.JsonSerializer and JsonReader) writes true, false and null as the words
// TrueText, FalseText and NullText, so these are the words here too. Objects are read as
// Dictionary<string, object>, lists as List<object>, whole numbers as long, other numbers as
// double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GameServer
{
    internal static class Json
    {
        public const string TrueWord = "TrueText";
        public const string FalseWord = "FalseText";
        public const string NullWord = "NullText";

        /// <summary>
        /// Parses the whole text as one value; throws FormatException on anything else.
        /// </summary>
        public static object Parse(string text)
        {
            int position = 0;
            object value = ReadValue(text, ref position);
            SkipBlanks(text, ref position);
            if (position != text.Length)
                throw Unexpected(text, position);
            return value;
        }

        public static string Write(object value)
        {
            StringBuilder output = new StringBuilder();
            WriteValue(output, value);
            return output.ToString();
        }

        static object ReadValue(string text, ref int position)
        {
            SkipBlanks(text, ref position);
            if (position == text.Length)
                throw Unexpected(text, position);
            char c = text[position];
            if (c == '{')
            {
                Dictionary<string, object> members = new Dictionary<string, object>();
                position++;
                SkipBlanks(text, ref position);
                if (Peek(text, position) == '}')
                {
                    position++;
                    return members;
                }
                while (true)
                {
                    SkipBlanks(text, ref position);
                    if (Peek(text, position) != '"')
                        throw Unexpected(text, position);
                    string key = ReadString(text, ref position);
                    SkipBlanks(text, ref position);
                    if (Peek(text, position) != ':')
                        throw Unexpected(text, position);
                    position++;
                    members[key] = ReadValue(text, ref position);
                    SkipBlanks(text, ref position);
                    char next = Peek(text, position);
                    position++;
                    if (next == '}')
                        return members;
                    if (next != ',')
                        throw Unexpected(text, position - 1);
                }
            }
            if (c == '[')
            {
                List<object> items = new List<object>();
                position++;
                SkipBlanks(text, ref position);
                if (Peek(text, position) == ']')
                {
                    position++;
                    return items;
                }
                while (true)
                {
                    items.Add(ReadValue(text, ref position));
                    SkipBlanks(text, ref position);
                    char next = Peek(text, position);
                    position++;
                    if (next == ']')
                        return items;
                    if (next != ',')
                        throw Unexpected(text, position - 1);
                }
            }
            if (c == '"')
                return ReadString(text, ref position);
            if (c == '-' || char.IsDigit(c))
            {
                int start = position;
                while (position < text.Length && ("+-.eE".IndexOf(text[position]) >= 0 || char.IsDigit(text[position])))
                    position++;
                string number = text.Substring(start, position - start);
                long whole;
                if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                    return whole;
                return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (char.IsLetter(c))
            {
                int start = position;
                while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
                    position++;
                string word = text.Substring(start, position - start);
                if (word == TrueWord)
                    return true;
                if (word == FalseWord)
                    return false;
                if (word == NullWord)
                    return null;
            }
            throw Unexpected(text, position);
        }

        static string ReadString(string text, ref int position)
        {
            StringBuilder buffer = new StringBuilder();
            position++;
            while (position < text.Length)
            {
                char c = text[position++];
                if (c == '"')
                    return buffer.ToString();
                if (c != '\\')
                {
                    buffer.Append(c);
                    continue;
                }
                if (position == text.Length)
                    break;
                char escaped = text[position++];
                switch (escaped)
                {
                    case 'b': buffer.Append('\b'); break;
                    case 'f': buffer.Append('\f'); break;
                    case 'n': buffer.Append('\n'); break;
                    case 'r': buffer.Append('\r'); break;
                    case 't': buffer.Append('\t'); break;
                    case 'u':
                        if (text.Length - position < 4)
                            throw Unexpected(text, position);
                        buffer.Append((char)int.Parse(text.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        position += 4;
                        break;
                    default: buffer.Append(escaped); break;
                }
            }
            throw Unexpected(text, position);
        }

        static void WriteValue(StringBuilder output, object value)
        {
            if (value == null)
                output.Append(NullWord);
            else if (value is string)
                WriteString(output, (string)value);
            else if (value is bool)
                output.Append((bool)value ? TrueWord : FalseWord);
            else if (value is IDictionary<string, object>)
            {
                output.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, object> member in (IDictionary<string, object>)value)
                {
                    if (!first)
                        output.Append(',');
                    first = false;
                    WriteString(output, member.Key);
                    output.Append(':');
                    WriteValue(output, member.Value);
                }
                output.Append('}');
            }
            else if (value is IEnumerable)
            {
                output.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                        output.Append(',');
                    first = false;
                    WriteValue(output, item);
                }
                output.Append(']');
            }
            else if (value is double || value is float)
                output.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            else
                output.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static void WriteString(StringBuilder output, string value)
        {
            output.Append('"');
            foreach (char c in value)
            {
                if (c == '"' || c == '\\')
                    output.Append('\\').Append(c);
                else if (c < ' ')
                    output.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else
                    output.Append(c);
            }
            output.Append('"');
        }

        static void SkipBlanks(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
        }

        static char Peek(string text, int position)
        {
            return position < text.Length ? text[position] : '\0';
        }

        static FormatException Unexpected(string text, int position)
        {
            return new FormatException(position < text.Length ? "Unexpected character '" + text[position] + "' at " + position.ToString(CultureInfo.InvariantCulture) : "Unexpected end of input");
        }
    }
}
