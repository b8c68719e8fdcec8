/*
 * Extension methods that wrap any object in a PlaceholderValue, so it can be stored in a
 * PropertyBag and computed only when a placeholder is expanded.
 */
using System;

namespace Core
{
    public static class PlaceholderExtensions
    {
        /// <summary>
        /// With no callback, Evaluate later localizes the wrapped object's text as a message key.
        /// </summary>
        public static PlaceholderValue ToPlaceholder(this object obj, System.Func<object, object> callback = null)
        {
            return new PlaceholderValue(obj, callback);
        }

        [Obsolete("Use ToI18nPlaceholder(this object obj, Func<I18nPlaceholderObject, object> callback, object[] parameters)")]
        public static PlaceholderValue ToPlaceholderWithArguments(this object obj, System.Func<object, object[], object> callback, object[] parameters)
        {
            return new PlaceholderValue(obj, callback, parameters);
        }
    }
}
