// Stands in for Prime31's StringExtensions: reads a query string such as
// "access_token=abc&expires=5183944" into its keys and values.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class StringExtensions
    {
        /// <summary>Keys and values, unescaped; a leading "?" is skipped and a later key replaces
        /// an earlier one.</summary>
        public static Dictionary<string, string> parseQueryString(this string self)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in self.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0) continue;
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                values[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return values;
        }
    }
}
