/*
 * Turns parsed JSON nodes into typed dictionaries, and JSON arrays into lists of such
 * dictionaries, using the shared ValueConverter options and value coercion. Convert(value, type)
 * dispatches on the runtime shape of the value, while Convert(value, node) fills an existing
 * dictionary instance. Both lead into ConvertDictionary, which copies each entry and coerces it to
 * the dictionary's value type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Threading
{
    internal sealed class DictionaryValueConverter : Logging.ValueConverter
    {
        public DictionaryValueConverter(Logging.ValueConverter.ConverterOptions options, Algorithms.SynchronizedDictionary<Type, Behaviors.StringParser> converters = null) : base(options, converters)
        {
        }

        public override Object Convert(Object value, Type type)
        {
            Algorithms.Guard.NotNull(type, Text2.Messages2.TypeArgumentName());
            // Null input yields null before any shape check, and values that are neither nodes nor
            // matching arrays pass through unchanged.
            if (value == null)
            {
                return null;
            }
            if (value is Logging.Node)
            {
                return this.ConvertDictionary((Logging.Node)value, type, null);
            }
            if (value is Logging.JsonArray && App.Core.TypeExtensions.IsAssignableTo(type, typeof(System.Collections.IList)))
            {
                // The target list type must be generic, because its first generic argument is
                // taken as the type each item is converted to.
                Type[] genericArguments = type.GetGenericArguments();
                IList list = (IList)App.Core.TypeExtensions.CreateInstance(type, null, new Object[0]);
                foreach (Object item in (IList)value)
                {
                    Object converted = this.ConvertDictionary(item as Logging.Node, genericArguments[0], null);
                    list.Add(converted);
                }
                return list;
            }
            return value;
        }

        public override Object Convert(Object value, Logging.Node node)
        {
            // value must be non-null; if it is already an IDictionary it is filled in place,
            // otherwise a new instance of its runtime type is created.
            return this.ConvertDictionary(node, value.GetType(), value as IDictionary);
        }

        private object ConvertDictionary(Logging.Node node, Type type, IDictionary target)
        {
            IDictionary result = target;
            // A target type assignable to IDictionary<String, Object> needs no coercion, so the
            // node itself is returned rather than copied.
            if (result == null && App.Core.TypeExtensions.IsAssignableTo(type, typeof(System.Collections.Generic.IDictionary<String, Object>)))
            {
                return node;
            }
            if (result == null)
            {
                result = (IDictionary)App.Core.TypeExtensions.CreateInstance(type, null, new Object[0]);
            }
            // The last generic argument is the value type, e.g. Int32 for Dictionary<String,
            // Int32>; a non-generic type gives null, and null or Object leaves entry values as
            // they are.
            Type valueType = Algorithms.Enumerables.LastOrDefault<Type>(type.GetGenericArguments());
            foreach (KeyValuePair<System.String, Object> entry in node)
            {
                System.String key = entry.Key;
                Object entryValue = entry.Value;
                if (this.Options.LowerCaseKeys)
                {
                    key = key.ToLower();
                }
                if (valueType != null && valueType != typeof(Object))
                {
                    entryValue = this.ConvertValue(entryValue, valueType);
                }
                result.Add(key, entryValue);
            }
            return result;
        }
    }
}
