using System;
using System.Collections.Generic;
using System.Text;
using Text2;

namespace Core
{
    /// <summary>
    /// 占位符格式化器
    /// </summary>
    public abstract class CustomFormatter
    {
        private string key;
        /// <summary>
        /// 填充占位符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public abstract string Format(object value);

        /// <summary>
        /// 占位符格式标识
        /// </summary>
        public string GetKey()
        {
            return key;
        }
        private void SetKey(string value)
        {
            key = value;
        }

        protected CustomFormatter(string key)
        {
            this.SetKey(key);
        }
    }

    public sealed class Localizer
    {
        private const string MarkerFormat = "[\u000B{0}]";
        private const string DefaultLoaderName = "Loader01";
        private const string EscapedOpenBrace = "{{";
        private const string EscapedCloseBrace = "}}";
        private readonly Algorithms.CatalogManager resources;
        private readonly PlaceholderFormatProvider formatProvider;
        private System.Globalization.CultureInfo culture;
        private string cultureSuffix;
        private PropertyBag settings;
        /// <summary>
        /// 设置上下文
        /// Gets the default values used to resolve placeholders.
        /// </summary>
        public PropertyBag GetSettings()
        {
            return settings;
        }
        private void SetSettings(PropertyBag value)
        {
            settings = value;
        }

        /// <summary>
        /// Gets the part of the current culture name that follows the language code.
        /// </summary>
        public string GetCultureSuffix()
        {
            return cultureSuffix;
        }

        /// <summary>
        /// Gets the two letter language code of the current culture, such as "en" or "de".
        /// </summary>
        public string GetTwoLetterLanguage()
        {
            // Never null after construction, because the constructor always ends with SetCulture.
            return culture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Blank enumeration of supported locales by default (client code defines the actual supported locale list)
        /// </summary>
        private System.Collections.Generic.IList<string> supportedLocales = new string[] { };
        /// <summary>
        /// Supported locales.
        /// </summary>
        public System.Collections.Generic.IList<string> GetSupportedLocales()
        {
            return supportedLocales;
        }

        /// <summary>
        /// The locale used when no supported locale matches.
        /// </summary>
        public static string DefaultLocale = Messages2.DefaultLocaleName();

        /// <summary>
        /// 新建上下文
        /// Constructs the service using the specified resource sources.
        /// </summary>
        /// <param name="loaders">
        /// The sources that provide the message catalogues.
        /// </param>
        public Localizer(params Algorithms.IResourceSource[] loaders)
        {
            // Each loader is registered under its runtime type name.
            resources = new Algorithms.CatalogManager();
            foreach (Algorithms.IResourceSource l in loaders)
            {
                resources.Register(l, l.GetType().Name);
            }

            formatProvider = new PlaceholderFormatProvider();
            this.SetSettings(new PropertyBag(256));
            // Runs before any supported locales are set, so the culture becomes DefaultLocale.
            this.SetCulture(DefaultLocale);
        }

        /// <summary>
        /// 添加格式化器
        /// </summary>
        /// <param name="formatter"></param>
        public void AddFormatter(CustomFormatter formatter)
        {
            // The first formatter for a key wins and later ones with the same key are ignored.
            // Call RemoveFormatter first to replace one.
            if (!formatProvider.Formatters().ContainsKey(formatter.GetKey()))
            {
                formatProvider.Formatters().Add(formatter.GetKey(), formatter);
            }
        }

        /// <summary>
        /// 删除格式化器
        /// </summary>
        /// <param name="key"></param>
        public void RemoveFormatter(string key)
        {
            formatProvider.Formatters().Remove(key);
        }

        /// <summary>
        /// Defines the locales supported by an implementation using this service (may differ entirely from the available locale catalogues created)
        /// </summary>
        public void SetSupportedLocales(params string[] supportedLocales)
        {
            // This does not change the current culture; call SetCulture afterwards.
            this.supportedLocales = supportedLocales;
        }

        /// <summary>
        /// Selects the culture used for lookups.
        /// </summary>
        /// <param name="locale">
        /// A locale such as "fr" or "en" or "fr-CA".
        /// </param>
        /// <returns>
        /// Returns the locale that was selected (e.g. user may specify locale="nl-be" but if unsupported, the function will fall back to "nl")
        /// </returns>
        public string SetCulture(string locale)
        {
            // An exact case-insensitive match wins and stops the search. Otherwise the last
            // supported entry that prefixes the locale is chosen, e.g. "nl-BE" with {"nl","en"}
            // gives "nl".
            string l = DefaultLocale;

            // Explicitly test the incoming locale, and fall back to default if the locale does not relate to the supported locale list
            try
            {
                // A null locale throws in this loop when the list is non-empty. The exception is
                // caught, and the previous culture is kept.
                foreach (string s in supportedLocales)
                {
                    if (System.String.Compare(s, locale, true) == 0)
                    {
                        l = locale;
                        break;
                    }
                    else if (locale.StartsWith(s, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        l = s;
                    }
                }

                {
                    System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.GetCultureInfo(l);
                    // The cache is cleared only when the language code changes, e.g. "en-US" to
                    // "en-GB" keeps it.
                    if (null != culture && 0 != System.String.Compare(ci.TwoLetterISOLanguageName, culture.TwoLetterISOLanguageName))
                    {
                        resources.ClearCache();
                    }
                    culture = ci;
                }
            }
            catch (Exception) { }
            finally
            {

                // Only specific cultures are kept. A neutral result such as "nl" is replaced by
                // DefaultLocale, and DefaultLocale is then what is returned.
                if (null == culture || culture.IsNeutralCulture)
                {
                    l = DefaultLocale;
                    culture = System.Globalization.CultureInfo.GetCultureInfo(l);
                }

                formatProvider.SetFallbackProvider(culture);
                // This takes the culture name to have a two-letter language and a separator, e.g.
                // "fr-CA" gives "CA". DefaultLocale must therefore be a specific culture of that
                // form.
                cultureSuffix = culture.Name.Substring(3);
            }

            return l;
        }

        /// <summary>
        /// Returns the key followed by the keys it falls back to.
        /// </summary>
        public System.Collections.Generic.IList<string> GetFallbackChain(string key, int depth = 100)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            string result = key;
            int i = 0;
            // The key comes first, followed by each default-message mapping in turn. Depth 100
            // allows up to 101 entries, and a cycle stops only at the depth limit.
            do
            {
                list.Add(result);
            } while (i++ < depth && this.TryGetFallback(result, out result));
            return list;
        }

        private bool TryGetFallback(string key, out string fallback)
        {
            System.Collections.Generic.IDictionary<string, string> dict = resources.GetDefaultMessages();
            if (dict.TryGetValue(key, out fallback))
            {
                return true;
            }
            else
            {
                fallback = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// 文本分析
        /// Gets the localized text for a key and expands its placeholders, using the default values only.
        /// </summary>
        /// <param name="key">占位支持的文本关键字</param>
        /// <returns>本地化并替换了占位符的文本</returns>
        public string Localize(string key)
        {
            // With an empty bag only the instance's default settings supply values.
            return this.LocalizeWithSettings(key, PropertyBag.Empty);
        }

        /// <summary>
        /// 文本分析
        /// Gets the localized text for a key and, if it contains
        /// placeholders, replaces them with the given values.
        /// </summary>
        /// <param name="key">
        /// Lookup key of the text.
        /// </param>
        /// <param name="properties">
        /// Values used when substituting placeholders.
        /// </param>
        /// <returns>
        /// The localized string with any placeholders substituted.
        /// </returns>
        public string LocalizeWithSettings(string key, PropertyBag properties)
        {
            PlaceholderContext context = new PlaceholderContext();
            context.owner = this;
            // The call's values are listed before the instance defaults in the merged bag.
            context.settings = new PropertyBag(new PropertyBag[] { properties, GetSettings() });
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Key references are expanded first, then format placeholders are filled in the
            // combined text.
            this.AppendExpanded(key, context.settings, sb);
            System.Text.StringBuilder result = FormatUtilities.ExpandPlaceholders(sb.ToString(), context.FormatPlaceholder); // 分析格式化占位符

            return result.ToString();
        }

        /// <summary>
        /// Appends the localized text for a key, chosen by its count value, and expands the keys it references.
        /// </summary>
        private void AppendExpanded(string key, PropertyBag properties, System.Text.StringBuilder builder)
        {
            string expandedText = string.Empty;
            if (null != properties)
            {
                // The count comes from the key plus CountKeySuffix and is 0 when absent. It
                // selects the singular or plural form.
                long id = FormatUtilities.ResolveLongValue(key + Messages2.CountKeySuffix(), properties);
                expandedText = resources.GetString(culture, key, id);
                builder = builder.Append(expandedText);
            }
            // Referenced keys are expanded recursively, so they must not form a cycle.
            this.ExpandKeys(builder, properties);
        }

        /// <summary>
        /// 文本分析
        /// </summary>
        private void ExpandKeys(System.Text.StringBuilder builder, PropertyBag properties)
        {
            string str = builder.ToString();
            System.Collections.Generic.ICollection<string> keys = FormatUtilities.GetCachedKeys(ref str); // 找到引用的键
            foreach (var key in keys)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // 替换 key 为新的 value
                this.AppendExpanded(key, properties, sb);
                // Replace swaps every occurrence at once, so a key listed twice finds nothing left
                // to replace the second time.
                builder = builder.Replace(Messages2.KeyStart() + key + Messages2.KeyEnd(), sb.ToString());
            }
        }

        /// <summary>
        /// 文本分析
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetMessage(string key)
        {
            return resources.GetString(culture, key);
        }

        /// <summary>
        /// 按数量取文本并格式化
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public string GetFormattedMessage(string key, long count)
        {
            string str = resources.GetString(culture, key, count);
            // Only texts containing the marker go through string.Format, so other texts may hold
            // literal braces. No provider is passed, so the current thread culture applies.
            if (0 <= str.IndexOf(Messages2.FormatArgumentMarker()))
            {
                return string.Format(str, count);
            }
            return str;
        }

        /// <summary>
        /// 按数量取文本并格式化
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public string GetMessageForInt(string key, int count)
        {
            return this.GetFormattedMessage(key, (long)count);
        }

        /// <summary>
        /// 按数量取文本并格式化
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public string GetMessageForUInt(string key, uint count)
        {
            // Every uint value fits in a long without loss.
            return this.GetFormattedMessage(key, (long)count);
        }

        public bool HasMessage(string key)
        {
            return resources.Contains(culture, key);
        }

        /// <summary>
        /// Binds the merged settings and owner, so the two-argument handler in ExpandPlaceholders
        /// can reach them.
        /// </summary>
        private sealed class PlaceholderContext
        {
            public PropertyBag settings;
            public Localizer owner;

            public string FormatPlaceholder(string propertyPath, string propertyPathArguments)
            {
                return FormatUtilities.FormatTemplateValue(propertyPath, propertyPathArguments, owner, settings, owner.formatProvider);
            }
        }
    }
}
