/*
 * Formats numbers as readable byte sizes when used as the provider for String.Format with a format
 * string starting with "fs". Every other value falls back to its own formatting. GetFormat returns
 * this object only for ICustomFormatter, which is how String.Format reaches Format. Format picks a
 * unit, scales the value and appends the suffix, and DefaultFormat covers each case it declines.
 */
using System;

namespace Algorithms
{
    /// <summary>
    /// Byte size formatter.
    /// </summary>
    public sealed class ByteSizeFormatter : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter)) return this;
            return null;
        }

        private const string fileSizeFormat = "fs";
        private const decimal OneKiloByte = 1024M;
        private const decimal OneMegaByte = OneKiloByte * 1024M;
        private const decimal OneGigaByte = OneMegaByte * 1024M;

        public string Format(String format, Object arg, IFormatProvider formatProvider)
        {
            if (format == null || !format.StartsWith(fileSizeFormat))
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            // Strings take the default path even with "fs", so numeric text is printed as given
            // rather than converted and scaled.
            if (arg is String)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            decimal size;

            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            string suffix;
            // The thresholds are strict. Exactly 1024 stays in bytes and prints as "1,024.00 B"
            // under an English culture, while 1536 with "fs1" is divided down to 1.5 and prints
            // "1.5kB". Zero and negative values always land in the byte branch.
            if (size > OneGigaByte)
            {
                size /= OneGigaByte;
                suffix = "GB";
            }
            else if (size > OneMegaByte)
            {
                size /= OneMegaByte;
                suffix = "MB";
            }
            else if (size > OneKiloByte)
            {
                size /= OneKiloByte;
                suffix = "kB";
            }
            else
            {
                suffix = " B";
            }

            // Any characters after "fs" become the N precision, so "fs3" builds "{0:N3}"; a bare
            // "fs" uses 2.
            string precision = format.Substring(2);
            if (String.IsNullOrEmpty(precision)) precision = "2";
            return String.Format("{0:N" + precision + "}{1}", size, suffix);

        }

        private static string DefaultFormat(String format, Object arg, IFormatProvider formatProvider)
        {
            IFormattable formattableArg = arg as IFormattable;
            if (formattableArg != null)
            {
                return formattableArg.ToString(format, formatProvider);
            }
            return arg != null ? arg.ToString() : String.Empty;
        }
    }
}
