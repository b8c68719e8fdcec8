/*
 * Base for converters that coerce raw parsed values into CLR types, sharing an options object and
 * an optional table of per-type string parsers supplied by the caller. ConvertValue dispatches on
 * the target type to numeric unboxing, strings, Guid and enum parsing, a registered parser, or
 * System.Convert.ChangeType. Subclasses such as DictionaryValueConverter call it for each entry.
 */
using System;
using System.Globalization;

namespace Logging
{
    internal abstract class ValueConverter
    {
        protected readonly ValueConverter.ConverterOptions Options;
        protected readonly Algorithms.SynchronizedDictionary<Type, Behaviors.StringParser> Converters;

        public abstract Object Convert(Object value, Type type);
        public abstract Object Convert(Object value, Node node);

        public ValueConverter(ValueConverter.ConverterOptions options, Algorithms.SynchronizedDictionary<Type, Behaviors.StringParser> converters = null)
        {
            this.Options = options;
            this.Converters = converters;
        }

        protected Object ConvertValue(Object value, Type type)
        {
            // Non-string numbers must arrive boxed as Int64, since unboxing requires the exact
            // type; e.g. a boxed 7L becomes 7, while a boxed Int32 throws InvalidCastException.
            if (type == typeof(Int32) && !(value is String))
            {
                return (Int32)(Int64)value;
            }
            else if (type == typeof(UInt32) && !(value is String))
            {
                return (UInt32)(Int64)value;
            }
            else if (type == typeof(Int64) && !(value is String))
            {
                return (Int64)value;
            }
            else if (type == typeof(System.String))
            {
                return (System.String)value;
            }
            else if (type == typeof(System.Guid))
            {
                return this.ParseGuid((System.String)value);
            }
            else if (type.IsEnum)
            {
                return this.ConvertEnum(type, value);
            }
            else
            {
                // A registered parser takes priority over ChangeType but receives the value cast
                // to a string.
                if (this.Converters != null && this.Converters.ContainsKey(type))
                {
                    return this.InvokeConverter((System.String)value, type);
                }
                else
                {
                    // ChangeType uses the invariant culture, so e.g. "1.5" converts to a Double
                    // regardless of the thread culture.
                    return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
        }

        protected Object InvokeConverter(System.String value, Type type)
        {
            Behaviors.StringParser converter;
            this.Converters.TryGetValue(type, out converter);
            return converter(value);
        }

        protected Int64 ParseInt64(System.String value)
        {
            Int64 result = 0L;
            Boolean negative = false;
            // Sign characters anywhere set the sign and the last one wins; every other character
            // is taken as a digit, e.g. "-42": 0*10+4=4, 4*10+2=42, negated to -42.
            foreach (Char ch in value)
            {
                if (ch == '-')
                {
                    negative = true;
                }
                else if (ch == '+')
                {
                    negative = false;
                }
                else
                {
                    result *= 10L;
                    result += ch - '0';
                }
            }
            if (!negative)
            {
                return result;
            }
            return -result;
        }

        protected Object ConvertEnum(Type type, Object value)
        {
            if (value is System.String)
            {
                // The name match ignores case; non-string values are mapped by their numeric value
                // through Enum.ToObject.
                return Enum.Parse(type, (System.String)value, true);
            }
            return Enum.ToObject(type, value);
        }

        protected System.Guid ParseGuid(System.String value)
        {
            // Longer strings go to the Guid text parser, e.g. the 36-character hyphenated form;
            // shorter ones are Base64, where 24 characters decode to the 16 bytes a Guid needs.
            if (value.Length > 30)
            {
                return new System.Guid(value);
            }
            return new System.Guid(System.Convert.FromBase64String(value));
        }

        public sealed class ConverterOptions
        {
            public Boolean LowerCaseKeys = false;
            public Boolean SkipEmptyValues = true;
            public Boolean StrictTypes = true;
        }
    }
}
