using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Sessions;
using Text2;

namespace Core
{
    /// <summary>
    /// Placeholder 工具类
    /// </summary>
	internal static class FormatUtilities
    {
        /// <summary>
        /// Maps each distinct text to the keys it references. The shown code never clears it, so it
        /// grows with every new text. It is static, so access goes through keyCacheLock.
        /// </summary>
        static private readonly Dictionary<string, ICollection<string>> keyCache = new Dictionary<string,ICollection<string>>();
 
        static private readonly object keyCacheLock = new object();

        static private readonly Regex placeholderRegex = new Regex(Messages2.PatternStart() + PropertyBag.OpenBrace + Messages2.PlaceholderPattern()
            + PropertyBag.CloseBrace + Messages2.PatternEnd(), RegexOptions.IgnoreCase);

        // 匹配键名的正则.
        static private readonly Regex keyRegex = new Regex( Messages2.PatternStart() + PropertyBag.OpenBraceText + Messages2.KeyPattern()
            + PropertyBag.CloseBraceText + Messages2.PatternEnd(), RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns 0 when the settings are null or hold no value for the key. Convert.ToInt64
        /// throws for a value that is not numeric.
        /// </summary>
        internal static long ResolveLongValue(string key, PropertyBag settings)
        {
            if (null != settings)
            {
                object o = settings.GetValue(key);
                if (o != null) 
                {
                    return Convert.ToInt64(o);
                }
            }
            return 0;
        }

        // Returns the keys referenced in a localized string, cached per string.
        static internal ICollection<String> GetCachedKeys(ref string text)
        {
			ICollection<string> result;
            lock (keyCacheLock)
            {
                // The result is cached per exact text. A key referenced twice appears twice in the
                // array.
                if (!keyCache.ContainsKey(text))
                {
                    MatchCollection matches = keyRegex.Matches(text);
                    int count = matches.Count;
                    string[] keys = new string[count];


                    for (int i = 0; i < count; i++)
                    {
                        // Get the id capture.
                        Group curGroup = matches[i].Groups[2];
                        // Group 2 of keyRegex holds the bare key name.
                        keys.SetValue(curGroup.Value, i);
                    }

                    keyCache.Add(text, keys);
                    result = keys;
                }
                else
                {
					result = keyCache[text];
                }
            }
			return result;
        }

        /// <summary>
        /// Uses a regex to parse the lookup string for placeholders
        /// and pass each placeholder off to the parameter delegate methods to find a suitable
        /// replacement value.
        /// </summary>
        /// <param name="text">
        /// Lookup string to evaluate.
        /// </param>
        /// <param name="handlers">
        /// Array of delegate methods used to find replacement values for placeholders.
        /// </param>
        /// <returns>
        /// StringBuilder containing the string with placeholders substituted.
        /// </returns>
        static internal StringBuilder ExpandPlaceholders(string text, params Func<string, string, string>[] handlers)
        {
            // This is the index just past the previous placeholder, where the next run of literal
            // text starts.
            int groupStartEndPos = 0;
            StringBuilder result = new StringBuilder();
            foreach (Match m in placeholderRegex.Matches(text))
            {
                // Get the inner placeholder capture.
                Group sharkWordCapture = m.Groups[2];

                // Get the index offset for any argument separator character.
                int argumentSeparatorDelimeter = sharkWordCapture.Value.IndexOf(Messages2.ArgumentSeparator()); 

                // Get the string from the previous placeholder to the current placeholder and push it into a string builder.
                int previousCharCount = sharkWordCapture.Index - groupStartEndPos - 1;                
                // The -1 and +1 offsets take group 2 to sit between one-character delimiters. For
                // example, in "ab{x}c" group 2 starts at 3, so 2 characters ("ab") are copied, the
                // next start is 5 and the tail is "c".
                result.Append(text.Substring(groupStartEndPos, previousCharCount));

                string propertyPath, propertyPathArguments;
                // Without a separator the whole capture is the path and the arguments are empty.
                // Otherwise everything after the first separator becomes the arguments.
                if (-1 == argumentSeparatorDelimeter)
                {
                    propertyPath = sharkWordCapture.Value;
                    propertyPathArguments = string.Empty;
                }
                else 
                {
                    propertyPath = sharkWordCapture.Value.Substring(0, argumentSeparatorDelimeter);
                    propertyPathArguments = sharkWordCapture.Value.Substring(argumentSeparatorDelimeter + 1);
                }

                // For next iteration to grab the string between this placeholder and the next one.
                groupStartEndPos = sharkWordCapture.Index + sharkWordCapture.Length + 1;

                string replacementValue = null;

                // Invoke the passed delegates which will find replacement values for placeholders.
                for (int i = 0; i < handlers.Length; i++)
                {
                    // Handlers are tried in order and the first non-null result wins, so an empty
                    // string counts as a value.
                    replacementValue = handlers[i].Invoke(propertyPath, propertyPathArguments);
                    if (replacementValue != null)
                    {
                        result.Append(replacementValue);
                        break;
                    }
                }

                // If no value was found for the placeholder, push the raw placeholder.
                if (replacementValue == null)
                {
                    // An unresolved placeholder keeps its full original text, delimiters included.
                    result.Append(m.Value);
                }
            }

            // Now handle the text that follows the last captured placeholder.
            if (groupStartEndPos < text.Length)
            {
                result.Append(text.Substring(groupStartEndPos));
            }

            return result;
        }

        /// <summary>
        /// 计算占位符表达式并格式化结果
        /// </summary>
        /// <param name="propertyPath">占位符表达式</param>
        /// <param name="propertyPathArguments">格式化参数</param>
        /// <param name="localizer">本地化服务</param>
        /// <param name="properties">占位符取值表</param>
        /// <param name="formatProvider">格式提供器</param>
        /// <returns>返回 placeholder 对应的替换文本</returns>
        internal static string FormatTemplateValue(string propertyPath, string propertyPathArguments, Localizer localizer, PropertyBag properties, IFormatProvider formatProvider)
        {
			PlaceholderTranslator translator = new PlaceholderTranslator(properties, localizer);
            // Translate always returns a string, and it returns an empty string when evaluation
            // fails.
            object obj = translator.Translate(propertyPath);
            try
            {
                string s = obj.ToString();
                // A result that parses as a long is passed on as a long, so numeric format
                // arguments apply to it. Parse failures are swallowed and the string stays.
                long l = long.Parse(s);
                obj = l;
            }
            catch (Exception) { }
            
            return FormatObjectValue(obj, propertyPathArguments, localizer, properties, formatProvider);
        }

        /// <summary>
        /// Returns null only for a null value, which makes ExpandPlaceholders try the next handler
        /// or keep the raw placeholder.
        /// </summary>
        internal static string FormatObjectValue(object value, string propertyPathArguments, Localizer localizer, PropertyBag properties, IFormatProvider formatProvider)
        {
            string replacementValue = null;
            PlaceholderValue i18nPlaceholderObject = value as PlaceholderValue;
            if (null != i18nPlaceholderObject)
            {
                // A PlaceholderValue is replaced by its evaluated result before formatting.
                value = i18nPlaceholderObject.Evaluate(localizer, properties);
            }

            if (null != value)
            {
                replacementValue = string.Empty;
                if (string.IsNullOrEmpty(propertyPathArguments))
                {
                    replacementValue = value.ToString();
                }
                else
                {
                    // The arguments become the format string of a one-item composite format. Going
                    // through formatProvider lets registered CustomFormatter keys apply.
                    return string.Format(formatProvider, Messages2.FormatStart() + propertyPathArguments + Messages2.FormatEnd(), value);
                }
            }
            return replacementValue;
        }
    }

}
