/*
 * Holds a source object and at most one of three callback shapes, and produces a value from them
 * on demand. Each constructor assigns only one callback field. ToString gives text for direct
 * display. Evaluate is called by FormatUtilities.FormatObjectValue and by PlaceholderTranslator,
 * and it also receives the Localizer and settings. When no callback is set, Evaluate treats the
 * source as a text key and localizes it.
 */
namespace Core
{
    /// <summary>
    /// Placeholder help class.
    /// </summary>
    public sealed class PlaceholderValue
    {
        /// <summary>
        /// Placeholder 执行体，用于动态从原始数据类中获取需要的值.
        /// </summary>
        public readonly object source;

        /// <summary>
        /// （可选）Placeholder 执行体环境参数.
        /// </summary>
        public object[] arguments;

        /// <summary>
        /// Single-argument form that receives only source; set by the first constructor and
        /// possibly null.
        /// </summary>
        private System.Func<object, object> callback;

        /// <summary>
        /// Older form that receives source and arguments; ToString checks it last, Evaluate second.
        /// </summary>
        private System.Func<object, object[], object> legacyCallback;

        /// <summary>
        /// Receives the whole PlaceholderValue, so it can read both source and arguments.
        /// </summary>
        private System.Func<PlaceholderValue, object> valueCallback;

        public PlaceholderValue(object source, System.Func<object, object> callback = null)
        {
            this.source = source;
            this.callback = callback;
        }

        [System.Obsolete("Use Func<I18nPlaceholderObject, object> instead")]
        public PlaceholderValue(object source, System.Func<object, object[], object> callback, object[] arguments)
        {
            this.source = source;
            legacyCallback = callback;
            this.arguments = arguments;
        }

        public PlaceholderValue(object source, System.Func<PlaceholderValue, object> callback, object[] arguments = null)
        {
            this.source = source;
            valueCallback = callback;
            this.arguments = arguments;
        }

        /// <summary>
        /// source stays null here, so the callback has to produce the value from arguments or from
        /// its own captured state.
        /// </summary>
        public PlaceholderValue(System.Func<PlaceholderValue, object> callback, object[] arguments = null)
        {
            valueCallback = callback;
            this.arguments = arguments;
        }

        /// <summary>
        /// 计算 Placeholder 执行体的文本.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            object o = string.Empty;
            if (null != callback) // @Deprecated.
            {
                o = callback(source);
            }
            else if (null != valueCallback)
            {
                o = valueCallback(this);
            }
            else if (null != legacyCallback) // @Deprecated.
            {
                o = legacyCallback(source, arguments);
            }
            else
            {
                o = source;
            }

            return o.ToString();
        }

        public object Evaluate(Localizer localizer, PropertyBag settings = null)
        {
            object returnValue = null;
            if (null != callback)
            {
                returnValue = callback(source);
            }
            else if (null != legacyCallback) // 执行 placeholder 绑定的回调方法
            {
                returnValue = legacyCallback(source, arguments);
            }
            else if (null != valueCallback)
            {
                returnValue = valueCallback(this);
            }
            else // 没有回调时，把原始值当作文本键本地化
            {
                // With no callback, the source text is used as a lookup key. LocalizeWithSettings
                // merges settings with the localizer's defaults and expands that key's
                // placeholders, so a placeholder value can itself be localized text.
                returnValue = localizer.LocalizeWithSettings(source.ToString(), settings);
            }

            return returnValue;
        }
    }
}
