namespace Behaviors {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text;

	/// <summary>
	/// Writes a value as compact JSON text: objects as {"name":value,...}, lists as [...]. The
	/// words for true, false and null are the TrueText, FalseText and NullText strings, which
	/// <see cref="JsonReader" /> reads back.
	/// </summary>
	internal sealed class JsonSerializer {
		/// <summary>
		/// Member lists per type, shared by all instances. Every candidate member is kept, and the
		/// options of each call decide which are written.
		/// </summary>
		private static readonly Algorithms.SynchronizedDictionary<Type, List<WriteMember>> members = new Algorithms.SynchronizedDictionary<Type, List<WriteMember>>();

		private readonly SerializerOptions options;
		private readonly Algorithms.SynchronizedDictionary<Type, ValueConverter2> writers;
		private readonly StringBuilder output = new StringBuilder();

		/// <summary>
		/// Creates a writer
		/// </summary>
		/// <param name="options">What to write</param>
		/// <param name="writers">Registered writers by exact type</param>
		public JsonSerializer(SerializerOptions options, Algorithms.SynchronizedDictionary<Type, ValueConverter2> writers) {
			this.options = options;
			this.writers = writers;
		}

		/// <summary>
		/// Forgets the member lists, so a type is looked at again on its next use
		/// </summary>
		public static void ClearCache() {
			members.Clear();
		}

		/// <summary>
		/// Writes a value
		/// </summary>
		/// <param name="value">To be written</param>
		/// <returns>The text</returns>
		public string Serialize(object value) {
			output.Length = 0;
			WriteValue(value);
			return output.ToString();
		}

		private void WriteValue(object value) {
			if (value == null) {
				output.Append(Text2.Messages2.NullText());
				return;
			}

			Type type = value.GetType();
			// A registered writer wins over every built-in form, and its string is quoted.
			ValueConverter2 writer;
			if (writers != null && writers.TryGetValue(type, out writer)) {
				WriteString(writer(value));
				return;
			}

			if (value is string) {
				WriteString((string)value);
			} else if (value is bool) {
				output.Append((bool)value ? Text2.Messages2.TrueText() : Text2.Messages2.FalseText());
			} else if (value is char) {
				WriteString(value.ToString());
			} else if (type.IsEnum) {
				// Enums are written as their number.
				output.Append(Convert.ToString(Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
			} else if (value is float) {
				output.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (value is double) {
				output.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (type.IsPrimitive || value is decimal) {
				output.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			} else if (value is Guid) {
				WriteString(((Guid)value).ToString("D"));
			} else if (value is DateTime) {
				DateTime time = (DateTime)value;
				if (options.UseUtc) {
					time = time.ToUniversalTime();
				}
				WriteString(time.ToString("o", CultureInfo.InvariantCulture));
			} else if (value is IDictionary) {
				WriteDictionary((IDictionary)value);
			} else if (value is IEnumerable) {
				WriteList((IEnumerable)value);
			} else {
				WriteObject(value, type);
			}
		}

		/// <summary>
		/// Every entry is written, null values included. Keys are written as strings.
		/// </summary>
		private void WriteDictionary(IDictionary dictionary) {
			output.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dictionary) {
				if (!first) {
					output.Append(',');
				}
				first = false;
				WriteString(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				output.Append(':');
				WriteValue(entry.Value);
			}
			output.Append('}');
		}

		private void WriteList(IEnumerable list) {
			output.Append('[');
			bool first = true;
			foreach (object item in list) {
				if (!first) {
					output.Append(',');
				}
				first = false;
				WriteValue(item);
			}
			output.Append(']');
		}

		/// <summary>
		/// Members marked Always or cO are always written, since the reader needs them present.
		/// Other members are left out when null (unless IncludeNulls) or, with
		/// IgnoreDefaultValues, when equal to their default.
		/// </summary>
		private void WriteObject(object value, Type type) {
			output.Append('{');
			bool first = true;
			foreach (WriteMember member in GetMembers(type)) {
				if (!member.Marked && !options.IncludeUnmarked) {
					continue;
				}
				if (member.ReadOnly && options.IgnoreReadOnly) {
					continue;
				}
				object memberValue = member.Getter(value);
				if (member.Required != RequiredMode.Always && member.Required != RequiredMode.cO) {
					if (memberValue == null && !options.IncludeNulls) {
						continue;
					}
					if (options.IgnoreDefaultValues && App.Core.ValueComparer.AreEqual(memberValue, member.DefaultValue)) {
						continue;
					}
				}
				if (!first) {
					output.Append(',');
				}
				first = false;
				WriteString(member.Name);
				output.Append(':');
				WriteValue(memberValue);
			}
			output.Append('}');
		}

		private void WriteString(string value) {
			output.Append('"');
			foreach (char c in value) {
				switch (c) {
				case '"':
					output.Append("\\\"");
					break;
				case '\\':
					output.Append("\\\\");
					break;
				case '\b':
					output.Append("\\b");
					break;
				case '\f':
					output.Append("\\f");
					break;
				case '\n':
					output.Append("\\n");
					break;
				case '\r':
					output.Append("\\r");
					break;
				case '\t':
					output.Append("\\t");
					break;
				default:
					if (c < ' ' || (c > '~' && options.EscapeNonAscii)) {
						output.Append("\\u");
						output.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					} else {
						output.Append(c);
					}
					break;
				}
			}
			output.Append('"');
		}

		/// <summary>
		/// Walks the type and its bases, most derived first, so a member redeclared lower down
		/// hides the base one of the same name. Properties come before fields at each level.
		/// Marked members of any visibility are kept; unmarked ones only when public.
		/// Setter-only properties, indexers and Ignore members are never written.
		/// </summary>
		private static List<WriteMember> GetMembers(Type type) {
			List<WriteMember> list;
			if (members.TryGetValue(type, out list)) {
				return list;
			}
			list = new List<WriteMember>();
			HashSet<string> seen = new HashSet<string>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type current = type; current != null && current != typeof(object); current = current.BaseType) {
				foreach (PropertyInfo property in current.GetProperties(flags)) {
					MethodInfo getter = property.GetGetMethod(true);
					if (getter == null || property.GetIndexParameters().Length != 0 || !seen.Add(property.Name)) {
						continue;
					}
					JsonMemberAttribute metadata = Logging.TypeHelper.GetMemberMetadata(property);
					if ((metadata == null && !getter.IsPublic) || (metadata != null && metadata.Ignore)) {
						continue;
					}
					list.Add(new WriteMember {
						Name = metadata != null && metadata.PropertyName != null ? metadata.PropertyName : property.Name,
						Getter = Logging.TypeHelper.CreatePropertyGetter(type, property),
						DefaultValue = Logging.TypeHelper.GetPropertyDefault(property),
						Required = metadata != null ? metadata.Required : RequiredMode.Default,
						Marked = metadata != null,
						ReadOnly = !property.CanWrite,
					});
				}
				foreach (FieldInfo field in current.GetFields(flags)) {
					if (!seen.Add(field.Name)) {
						continue;
					}
					JsonMemberAttribute metadata = Logging.TypeHelper.GetMemberMetadata(field);
					if ((metadata == null && !field.IsPublic) || (metadata != null && metadata.Ignore)) {
						continue;
					}
					list.Add(new WriteMember {
						Name = metadata != null && metadata.PropertyName != null ? metadata.PropertyName : field.Name,
						Getter = Logging.TypeHelper.CreateFieldGetter(type, field),
						DefaultValue = Logging.TypeHelper.GetFieldDefault(field),
						Required = metadata != null ? metadata.Required : RequiredMode.Default,
						Marked = metadata != null,
						ReadOnly = field.IsInitOnly,
					});
				}
			}
			// When two threads build the same type, both use the list stored first.
			return members.TrySetValue(type, list);
		}

		/// <summary>
		/// Writer options. <see cref="Serializer" /> builds them from its own
		/// <see cref="Behaviors.SerializerOptions" />.
		/// </summary>
		public sealed class SerializerOptions {
			/// <summary>
			/// Also write public members that carry no JsonMember attribute
			/// </summary>
			public bool IncludeUnmarked;

			/// <summary>
			/// Leave out members equal to their default (DefaultValue attribute or the type's default)
			/// </summary>
			public bool IgnoreDefaultValues;

			/// <summary>
			/// Write null members as null rather than leaving them out
			/// </summary>
			public bool IncludeNulls;

			/// <summary>
			/// Leave out properties without a setter and readonly fields
			/// </summary>
			public bool IgnoreReadOnly;

			/// <summary>
			/// Write characters outside ASCII as \u escapes
			/// </summary>
			public bool EscapeNonAscii;

			/// <summary>
			/// Write DateTime values converted to UTC
			/// </summary>
			public bool UseUtc;
		}

		private sealed class WriteMember {
			public string Name;
			public Logging.TypeHelper.GetterDelegate Getter;
			public object DefaultValue;
			public RequiredMode Required;
			public bool Marked;
			public bool ReadOnly;
		}
	}
}
