/*
 * Lets string.Format use custom formatters: a format string that matches the key of a registered
 * CustomFormatter is handled by that formatter. Every other format string falls back to a culture
 * provider, which Localizer replaces through SetFallbackProvider each time its culture is set.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Text2;

namespace Core
{
    internal sealed class PlaceholderFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Keyed by CustomFormatter.GetKey; Localizer.AddFormatter ignores a second formatter with
        /// a key that is already present.
        /// </summary>
        private readonly Dictionary<string, CustomFormatter> formatters = new Dictionary<string, CustomFormatter>();
        internal Dictionary<string, CustomFormatter> Formatters()
        {
            return formatters;
        }
        
        private IFormatProvider fallbackProvider;
        internal IFormatProvider FallbackProvider()
        {
            return fallbackProvider;
        }
		internal void SetFallbackProvider(IFormatProvider provider)
        {
            fallbackProvider = provider;
        }

        public PlaceholderFormatProvider() : this(CultureInfo.CurrentCulture) { }

        public PlaceholderFormatProvider(IFormatProvider fp)
        {
            this.SetFallbackProvider(fp);
        }

        #region IFormatProvider Members

        /// <summary>
        /// Returning itself for ICustomFormatter makes string.Format send each format item to
        /// Format below; any other request gets null.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
            {
                return this;
            }
            return null;
        }

        #endregion

        #region ICustomFormatter Members

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            CustomFormatter i18nPlaceholderObject;
            // A null argument or an unregistered format string, for example "N2", skips the
            // registry. The value is then formatted again by the fallback provider.
            if (null != arg && formatters.TryGetValue(format, out i18nPlaceholderObject))
            {
                return i18nPlaceholderObject.Format(arg);
            }

            return string.Format(this.FallbackProvider(), Messages2.FormatStart() + format + Messages2.FormatEnd(), arg);
        }

        #endregion
    }
}
