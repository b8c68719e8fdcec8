/*
 * Formats any value through its own IFormattable or ToString, then replaces each line feed with a
 * space, so "a\nb" prints as "a b".
 */
using System;

namespace Algorithms
{
    /// <summary>
    /// Formatter that puts the text on a single line.
    /// </summary>
    public sealed class SingleLineFormatter : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter)) return this;
            return null;
        }

        public string Format(String format, Object arg, IFormatProvider formatProvider)
        {
            string result;

            IFormattable formattableArg = arg as IFormattable;
            if (formattableArg != null)
            {
                result = formattableArg.ToString(format, formatProvider);
            }
            else
            {
                result = arg != null ? arg.ToString() : string.Empty;
            }
            // Only '\n' is replaced and a carriage return stays, so "a\r\nb" becomes "a\r b".
            return result.Replace('\n', ' ');
        }
    }
}
