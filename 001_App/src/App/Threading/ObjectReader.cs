using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace App.Threading
{
    /// <summary>
    /// Turns parsed Node objects into instances of the requested type through their JsonMember
    /// members, JsonArrays into arrays and lists, and plain values into the requested type.
    /// </summary>
    internal sealed class ObjectReader : Logging.ValueConverter
    {
        private const String MissingMember = "Required member '{0}' of {1} is missing";
        private const String NullMember = "Member '{0}' of {1} must not be null";

        /// <summary>
        /// Member tables per type, shared by all instances until ClearCache.
        /// </summary>
        private static readonly Algorithms.SynchronizedDictionary<Type, ObjectReader.MemberTable> tables = new Algorithms.SynchronizedDictionary<Type, ObjectReader.MemberTable>();

        public ObjectReader(Logging.ValueConverter.ConverterOptions options, Algorithms.SynchronizedDictionary<Type, Behaviors.StringParser> converters = null) : base(options, converters)
        {
        }

        public static void ClearCache()
        {
            ObjectReader.tables.Clear();
        }

        /// <summary>
        /// A value that already is of the type (a Section asked for as object or as a dictionary,
        /// say) is returned as parsed. A Node is read into a new instance, created through its
        /// parameterless constructor, private ones included.
        /// </summary>
        public override Object Convert(Object value, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(Text2.Messages2.TypeArgumentName());
            }
            if (value == null)
            {
                return null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            Logging.Node node = value as Logging.Node;
            if (node != null)
            {
                Object target = App.Core.TypeExtensions.CreateInstance(type, null, new Object[0]);
                if (target is IDictionary)
                {
                    return this.ReadDictionary(node, type, (IDictionary)target);
                }
                return this.ReadObject(target, type, node);
            }
            Logging.JsonArray array = value as Logging.JsonArray;
            if (array != null)
            {
                return this.ReadList(array, type);
            }
            return this.ConvertValue(value, type);
        }

        /// <summary>
        /// Reads the node's members into the given object and returns it (the same box, for a
        /// struct).
        /// </summary>
        public override Object Convert(Object value, Logging.Node node)
        {
            if (value is IDictionary)
            {
                return this.ReadDictionary(node, value.GetType(), (IDictionary)value);
            }
            return this.ReadObject(value, value.GetType(), node);
        }

        /// <summary>
        /// Keys without a member are skipped. A null value leaves the member as it is when
        /// SkipEmptyValues is set. Without StrictTypes, a value that cannot be converted to the
        /// member's type also leaves the member as it is. Required members (Always, cO) that are
        /// absent, and Always or cn members that are null, throw PageFormatException.
        /// </summary>
        private Object ReadObject(Object target, Type type, Logging.Node node)
        {
            ObjectReader.MemberTable table = ObjectReader.GetTable(type);
            HashSet<ObjectReader.ReadMember> found = new HashSet<ObjectReader.ReadMember>();
            foreach (KeyValuePair<String, Object> entry in node)
            {
                ObjectReader.ReadMember member;
                if (!table.Find(entry.Key, this.Options.LowerCaseKeys, out member))
                {
                    continue;
                }
                found.Add(member);
                if (entry.Value == null)
                {
                    if (member.Required == Behaviors.RequiredMode.Always || member.Required == Behaviors.RequiredMode.cn)
                    {
                        throw new Algorithms.PageFormatException(String.Format(CultureInfo.InvariantCulture, NullMember, member.Name, type.FullName));
                    }
                    if (this.Options.SkipEmptyValues)
                    {
                        continue;
                    }
                }
                Object converted;
                if (this.Options.StrictTypes)
                {
                    converted = this.Convert(entry.Value, member.Type);
                }
                else if (!this.TryConvert(entry.Value, member.Type, out converted))
                {
                    continue;
                }
                target = member.Setter(target, converted);
            }
            foreach (ObjectReader.ReadMember member in table.Required)
            {
                if (!found.Contains(member))
                {
                    throw new Algorithms.PageFormatException(String.Format(CultureInfo.InvariantCulture, MissingMember, member.Name, type.FullName));
                }
            }
            return target;
        }

        private Boolean TryConvert(Object value, Type type, out Object converted)
        {
            try
            {
                converted = this.Convert(value, type);
                return true;
            }
            catch (InvalidCastException)
            {
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            converted = null;
            return false;
        }

        /// <summary>
        /// Keys are converted to the dictionary's key type and values to its value type; a
        /// non-generic dictionary keeps string keys and parsed values.
        /// </summary>
        private Object ReadDictionary(Logging.Node node, Type type, IDictionary target)
        {
            Type[] genericArguments = type.GetGenericArguments();
            Type keyType = genericArguments.Length == 2 ? genericArguments[0] : typeof(String);
            Type valueType = genericArguments.Length == 2 ? genericArguments[1] : typeof(Object);
            foreach (KeyValuePair<String, Object> entry in node)
            {
                String key = entry.Key;
                if (this.Options.LowerCaseKeys)
                {
                    key = key.ToLower();
                }
                // IDictionary.Add throws on a duplicate key, as in DictionaryValueConverter.
                target.Add(keyType == typeof(String) ? key : this.ConvertValue(key, keyType), this.Convert(entry.Value, valueType));
            }
            return target;
        }

        /// <summary>
        /// Arrays get the array's element type. Other targets must be lists; their element type
        /// is the first generic argument, and an interface such as IList&lt;T&gt; gets a List&lt;T&gt;.
        /// </summary>
        private Object ReadList(Logging.JsonArray array, Type type)
        {
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array result = Array.CreateInstance(elementType, array.Count);
                for (int i = 0; i < array.Count; i++)
                {
                    result.SetValue(this.Convert(array[i], elementType), i);
                }
                return result;
            }
            Type[] genericArguments = type.GetGenericArguments();
            Type itemType = genericArguments.Length == 1 ? genericArguments[0] : typeof(Object);
            IList list;
            if (type.IsInterface)
            {
                list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            }
            else
            {
                list = (IList)App.Core.TypeExtensions.CreateInstance(type, null, new Object[0]);
            }
            foreach (Object item in array)
            {
                list.Add(this.Convert(item, itemType));
            }
            return list;
        }

        /// <summary>
        /// Settable JsonMember members of the type and its bases, most derived first; a name
        /// already taken lower down hides the base member. Ignore members are left out.
        /// </summary>
        private static ObjectReader.MemberTable GetTable(Type type)
        {
            ObjectReader.MemberTable table;
            if (ObjectReader.tables.TryGetValue(type, out table))
            {
                return table;
            }
            table = new ObjectReader.MemberTable();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type current = type; current != null && current != typeof(Object); current = current.BaseType)
            {
                foreach (PropertyInfo property in current.GetProperties(flags))
                {
                    Behaviors.JsonMemberAttribute metadata = Logging.TypeHelper.GetMemberMetadata(property);
                    if (metadata == null || metadata.Ignore || !property.CanWrite || property.GetIndexParameters().Length != 0)
                    {
                        continue;
                    }
                    table.Add(new ObjectReader.ReadMember
                    {
                        Name = metadata.PropertyName ?? property.Name,
                        Type = property.PropertyType,
                        Setter = Logging.TypeHelper.CreatePropertySetter(type, property),
                        Required = metadata.Required
                    });
                }
                foreach (FieldInfo field in current.GetFields(flags))
                {
                    Behaviors.JsonMemberAttribute metadata = Logging.TypeHelper.GetMemberMetadata(field);
                    if (metadata == null || metadata.Ignore)
                    {
                        continue;
                    }
                    table.Add(new ObjectReader.ReadMember
                    {
                        Name = metadata.PropertyName ?? field.Name,
                        Type = field.FieldType,
                        Setter = Logging.TypeHelper.CreateFieldSetter(type, field),
                        Required = metadata.Required
                    });
                }
            }
            return ObjectReader.tables.TrySetValue(type, table);
        }

        private sealed class ReadMember
        {
            public String Name;
            public Type Type;
            public Logging.TypeHelper.SetterDelegate Setter;
            public Behaviors.RequiredMode Required;
        }

        private sealed class MemberTable
        {
            private readonly Dictionary<String, ObjectReader.ReadMember> byName = new Dictionary<String, ObjectReader.ReadMember>();
            private readonly Dictionary<String, ObjectReader.ReadMember> byLowerName = new Dictionary<String, ObjectReader.ReadMember>();
            public readonly List<ObjectReader.ReadMember> Required = new List<ObjectReader.ReadMember>();

            public void Add(ObjectReader.ReadMember member)
            {
                if (this.byName.ContainsKey(member.Name))
                {
                    return;
                }
                this.byName.Add(member.Name, member);
                String lowerName = member.Name.ToLower();
                if (!this.byLowerName.ContainsKey(lowerName))
                {
                    this.byLowerName.Add(lowerName, member);
                }
                if (member.Required == Behaviors.RequiredMode.Always || member.Required == Behaviors.RequiredMode.cO)
                {
                    this.Required.Add(member);
                }
            }

            /// <summary>
            /// With lowerCaseKeys, the key and the member names are compared in lower case.
            /// </summary>
            public Boolean Find(String key, Boolean lowerCaseKeys, out ObjectReader.ReadMember member)
            {
                if (lowerCaseKeys)
                {
                    return this.byLowerName.TryGetValue(key.ToLower(), out member);
                }
                return this.byName.TryGetValue(key, out member);
            }
        }
    }
}
