/*
 * Serializes and deserializes MessageBase-derived objects with protobuf-net by hand, using
 * reflection over members marked with ProtoMemberAttribute instead of generated code. Serialize
 * always writes tag 181 with the message's Depth first. Deserialize reads that tag back and uses
 * the number to find a RequirementNode, or for zero the container named by the constructor key,
 * whose type it instantiates before filling members by tag. Per-type member tables are built on
 * first use and cached in static dictionaries shared by all instances, as is the type-key map the
 * constructor builds. For each member, a type-keyed chain picks one boxed writer or reader
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Algorithms;
using App.Core;
using Configuration;
using Core;
using Logging;
using ProtoBuf;
using Sessions;

namespace Archive
{
	/// <summary>
	/// Custom TypeModel whose keys come from the static type map; an instance is bound to one
	/// ObjectContext and one container key, which Deserialize uses to decide what to create.
	/// </summary>
	internal sealed class ProtoTypeModel : ProtoBuf.Meta.TypeModel
	{
		/// <summary>
		/// Field number that carries the Depth value leading every serialized message; members
		/// carrying this tag are not written a second time.
		/// </summary>
		private const int NodeIdTag = 181;

		private const int ReservedTag = 182;

		/// <summary>
		/// Maps each type marked with ProtoContractAttribute to a sequential key, starting at 0 in
		/// discovery order; built by the first constructor call and read by GetKeyImpl.
		/// </summary>
		private static Dictionary<Type, int> typeKeys;

		/// <summary>
		/// Cache of per-type write tables, filled lazily by GetWriteMembers and shared by every
		/// instance.
		/// </summary>
		private static readonly SynchronizedDictionary<Type, List<ProtoTypeModel.WriteMember>> writeMembers = new SynchronizedDictionary<Type, List<ProtoTypeModel.WriteMember>>();

		/// <summary>
		/// Cache of per-type read tables keyed by field tag, filled lazily by GetReadMembers and
		/// shared by every instance.
		/// </summary>
		private static readonly SynchronizedDictionary<Type, Dictionary<int, ProtoTypeModel.ReadMember>> readMembers = new SynchronizedDictionary<Type, Dictionary<int, ProtoTypeModel.ReadMember>>();

		private readonly ObjectContext context;

		/// <summary>
		/// Key of the container that Deserialize instantiates when the leading Depth value is zero.
		/// </summary>
		private readonly string containerKey;

		/// <summary>
		/// Both flags start false; because the member caches are static, a table built under one
		/// instance's options is reused by all other instances.
		/// </summary>
		private readonly ProtoTypeModel.ModelOptions options = new ProtoTypeModel.ModelOptions();

		public ProtoTypeModel(ObjectContext context, string key)
		{
			this.context = context;
			this.containerKey = key;
			// Only the first construction scans assemblies, so types from assemblies loaded
			// afterwards never get a key and GetKeyImpl returns -1 for them.
			if (ProtoTypeModel.typeKeys == null)
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				Func<Assembly, IEnumerable<Type>> func = assembly => assembly.GetTypes();
				IEnumerable<Pair<Assembly, Type>> list = Enumerables.SelectMany<Assembly, Type, Pair<Assembly, Type>>(assemblies, func, (assembly, type) => new Pair<Assembly, Type>(assembly, type));
				// The inherit argument is true, so a subclass of a contract type is keyed as well.
				IEnumerable<Pair<Assembly, Type>> enumerable = Enumerables.Where<Pair<Assembly, Type>>(list, pair => pair.GetSecond().IsDefined(typeof(ProtoContractAttribute), true));
				List<Type> source = Enumerables.ToList<Type>(Enumerables.Select<Pair<Assembly, Type>, Type>(enumerable, pair => pair.GetSecond()));
				ProtoTypeModel.typeKeys = new Dictionary<Type, int>(source.Count);
				int num;
				foreach (Type current in source)
				{
					// The key equals the count before insertion, so the first type gets 0, the
					// second 1, and so on.
					num = ProtoTypeModel.typeKeys.Count;
					ProtoTypeModel.typeKeys.Add(current, num);
				}
			}
		}

		/// <summary>
		/// Returns the type's key from the static map, or -1 when the type is not a keyed contract
		/// type.
		/// </summary>
		protected override int GetKeyImpl(Type type)
		{
			int result;
			if (ProtoTypeModel.typeKeys.TryGetValue(type, out result))
			{
				return result;
			}
			return -1;
		}

		/// <summary>
		/// Writes the Depth under tag 181 first, then each cached member in table order, properties
		/// before fields; the value must derive from MessageBase. A member is written when
		/// SkipDefaultValues is set or when its current value differs from the default recorded for
		/// it.
		/// </summary>
		protected override void Serialize(int key, object value, ProtoWriter writer)
		{
			List<ProtoTypeModel.WriteMember> list = this.GetWriteMembers(value.GetType());
			ProtoWriter.WriteFieldHeader(NodeIdTag, WireType.Variant, writer);
			ProtoWriter.WriteUInt32((value as MessageBase).Depth, writer);
			foreach (ProtoTypeModel.WriteMember current in list)
			{
				if (current.Tag != NodeIdTag)
				{
					object obj = current.Getter(value);
					if (this.options.SkipDefaultValues || !ValueComparer.AreEqual(obj, current.DefaultValue))
					{
						WireType wireType = current.WireType;
						// A long that fits in 48 bits gets a Variant header instead of Fixed64:
						// 1000 >> 48 is 0, so it becomes Variant, while any negative long shifts
						// to -1 and keeps Fixed64. Only the header changes; the same writer
						// delegate runs.
						if (wireType == WireType.Fixed64 && obj is long && ((long)obj >> 48 == 0L))
						{
							wireType = WireType.Variant;
						}
						ProtoWriter.WriteFieldHeader(current.Tag, wireType, writer);
						current.Writer(obj, writer);
					}
				}
			}
		}

		/// <summary>
		/// Expects the stream to open with tag 181; otherwise the incoming value is returned
		/// unchanged and nothing more is read. A non-zero Depth selects a RequirementNode from the
		/// store and creates its model type, while zero creates the type of the container found
		/// under the constructor's key; if neither is found the result is null. Unknown tags are
		/// skipped, and the finished message is attached to the context.
		/// </summary>
		protected override object Deserialize(int key, object value, ProtoReader reader)
		{
			if (NodeIdTag != reader.ReadFieldHeader())
			{
				return value;
			}
			Type type = null;
			uint num = reader.ReadUInt32();
			if (0u < num)
			{
				RequirementNode node = this.context.Store.Section1().Find(num);
				if ((ModelEntity)null != (ModelEntity)node)
				{
					// The true argument lets Activator use a non-public parameterless constructor.
					value = Activator.CreateInstance(node.GetModelType(), true);
					type = node.GetModelType();
				}
				else
				{
					value = null;
				}
			}
			else
			{
				IEntityContainer container = ((KeyedCollectionBase<IEntityContainer>)this.context).Find(new NodeId(this.containerKey));
				if (container != null)
				{
					value = Activator.CreateInstance(container.GetType(), true);
					type = container.GetType();
				}
				else
				{
					value = null;
				}
			}
			if (value == null)
			{
				return null;
			}
			// The table is looked up for the created type, not for the type of the incoming value.
			Dictionary<int, ProtoTypeModel.ReadMember> dictionary = this.GetReadMembers(type);
			MessageBase message = value as MessageBase;
			// Depth is restored from the leading tag, since Serialize never writes it as an
			// ordinary member.
			message.Depth = num;
			int num2;
			// A header of 0 ends the loop at the end of the current message or sub-item.
			while ((num2 = reader.ReadFieldHeader()) > 0)
			{
				ProtoTypeModel.ReadMember member;
				if (dictionary.TryGetValue(num2, out member))
				{
					object obj = member.Reader(reader);
					member.Setter(value, obj);
				}
				else
				{
					reader.SkipField();
				}
			}
			// Attach runs only after every member has been set.
			message.Attach(this.context);
			return message;
		}

		/// <summary>
		/// Builds the write table for a type on first request from every property passing the
		/// IncludeReadOnly check and every field that carries ProtoMemberAttribute and yields a
		/// getter. Each entry is paired with a writer and wire type chosen by its declared type and
		/// with its default value. A member of an unlisted type makes GetValueWriter throw before
		/// the Add, so nothing is cached for that type.
		/// </summary>
		private List<ProtoTypeModel.WriteMember> GetWriteMembers(Type type)
		{
			List<ProtoTypeModel.WriteMember> list;
			if (ProtoTypeModel.writeMembers.TryGetValue(type, out list))
			{
				return list;
			}
			PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			list = new List<ProtoTypeModel.WriteMember>();
			PropertyInfo[] array = properties;
			for (int i = 0; i < array.Length; i++)
			{
				PropertyInfo propertyInfo = array[i];
				// With IncludeReadOnly false this condition admits every property, read-only ones
				// included.
				if (propertyInfo.CanWrite || !this.options.IncludeReadOnly)
				{
					ProtoMemberAttribute protoMemberAttribute = App.Core.TypeExtensions.GetAttribute<ProtoMemberAttribute>(propertyInfo);
					if (protoMemberAttribute != null)
					{
						TypeHelper.GetterDelegate getter = TypeHelper.CreatePropertyGetter(type, propertyInfo);
						if (getter != null)
						{
							list.Add(new ProtoTypeModel.WriteMember
							{
								Tag = protoMemberAttribute.Tag,
								Getter = getter,
								Writer = ProtoTypeModel.GetValueWriter(propertyInfo.PropertyType),
								WireType = ProtoTypeModel.GetMemberWireType(propertyInfo.PropertyType),
								DefaultValue = TypeHelper.GetPropertyDefault(propertyInfo)
							});
						}
					}
				}
			}
			FieldInfo[] array2 = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			for (int j = 0; j < array2.Length; j++)
			{
				FieldInfo fieldInfo = array2[j];
				ProtoMemberAttribute protoMemberAttribute = App.Core.TypeExtensions.GetAttribute<ProtoMemberAttribute>(fieldInfo);
				if (protoMemberAttribute != null)
				{
					TypeHelper.GetterDelegate getter = TypeHelper.CreateFieldGetter(type, fieldInfo);
					if (getter != null)
					{
						list.Add(new ProtoTypeModel.WriteMember
						{
							Tag = protoMemberAttribute.Tag,
							Getter = getter,
							Writer = ProtoTypeModel.GetValueWriter(fieldInfo.FieldType),
							WireType = ProtoTypeModel.GetMemberWireType(fieldInfo.FieldType),
							DefaultValue = TypeHelper.GetFieldDefault(fieldInfo)
						});
					}
				}
			}
			ProtoTypeModel.writeMembers.Add(type, list);
			return list;
		}

		/// <summary>
		/// Same scan as GetWriteMembers, but entries are keyed by tag and hold setters and readers;
		/// two members sharing a tag make Dictionary.Add throw ArgumentException.
		/// </summary>
		private Dictionary<int, ProtoTypeModel.ReadMember> GetReadMembers(Type type)
		{
			Dictionary<int, ProtoTypeModel.ReadMember> dictionary;
			if (ProtoTypeModel.readMembers.TryGetValue(type, out dictionary))
			{
				return dictionary;
			}
			PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			dictionary = new Dictionary<int, ProtoTypeModel.ReadMember>();
			PropertyInfo[] array = properties;
			for (int i = 0; i < array.Length; i++)
			{
				PropertyInfo propertyInfo = array[i];
				if (propertyInfo.CanWrite || !this.options.IncludeReadOnly)
				{
					ProtoMemberAttribute protoMemberAttribute = App.Core.TypeExtensions.GetAttribute<ProtoMemberAttribute>(propertyInfo);
					if (protoMemberAttribute != null)
					{
						TypeHelper.SetterDelegate setter = TypeHelper.CreatePropertySetter(type, propertyInfo);
						if (setter != null)
						{
							dictionary.Add(protoMemberAttribute.Tag, new ProtoTypeModel.ReadMember
							{
								Tag = protoMemberAttribute.Tag,
								Setter = setter,
								Reader = ProtoTypeModel.GetValueReader(propertyInfo.PropertyType),
								Metadata = TypeHelper.GetPropertyDefault(propertyInfo)
							});
						}
					}
				}
			}
			FieldInfo[] array2 = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			for (int j = 0; j < array2.Length; j++)
			{
				FieldInfo fieldInfo = array2[j];
				ProtoMemberAttribute protoMemberAttribute = App.Core.TypeExtensions.GetAttribute<ProtoMemberAttribute>(fieldInfo);
				if (protoMemberAttribute != null)
				{
					TypeHelper.SetterDelegate setter = TypeHelper.CreateFieldSetter(type, fieldInfo);
					if (setter != null)
					{
						dictionary.Add(protoMemberAttribute.Tag, new ProtoTypeModel.ReadMember
						{
							Tag = protoMemberAttribute.Tag,
							Setter = setter,
							Reader = ProtoTypeModel.GetValueReader(fieldInfo.FieldType),
							Metadata = TypeHelper.GetFieldDefault(fieldInfo)
						});
					}
				}
			}
			ProtoTypeModel.readMembers.Add(type, dictionary);
			return dictionary;
		}

		/// <summary>
		/// Picks the header wire type from the declared type: 32-bit-or-smaller scalars and float
		/// map to Fixed32; arrays, lists, strings and the other listed types map to String; long
		/// and double map to Fixed64; everything else, including ulong and bool?, maps to Variant.
		/// </summary>
		private static WireType GetMemberWireType(Type type)
		{
			if (type == typeof(int) || type == typeof(short) || type == typeof(uint) || type == typeof(ushort) || type == typeof(bool) || type == typeof(sbyte) || type == typeof(byte) || type == typeof(char) || type == typeof(float))
			{
				return WireType.Fixed32;
			}
			if (type == typeof(uint[]) || type == typeof(List<uint>) || type == typeof(string) || type == typeof(decimal) || type == typeof(byte[]) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Uri) || type == typeof(Type))
			{
				return WireType.String;
			}
			if (type == typeof(long) || type == typeof(double))
			{
				return WireType.Fixed64;
			}
			return WireType.Variant;
		}

		/// <summary>
		/// Returns the boxed writer for a declared type; any type not listed throws
		/// ArgumentException with the type name appended to the message.
		/// </summary>
		private static ProtoTypeModel.ValueWriter GetValueWriter(Type type)
		{
			if (type == typeof(int))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteInt32);
			}
			if (type == typeof(string))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteString);
			}
			if (type == typeof(float))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteSingle);
			}
			if (type == typeof(long))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteInt64);
			}
			if (type == typeof(double))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteDouble);
			}
			if (type == typeof(bool))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteBoolean);
			}
			if (type == typeof(short))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteInt16);
			}
			if (type == typeof(ushort))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteUInt16);
			}
			if (type == typeof(uint))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteUInt32);
			}
			if (type == typeof(ulong))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteUInt64);
			}
			if (type == typeof(byte))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteByte);
			}
			if (type == typeof(sbyte))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteSByte);
			}
			if (type == typeof(byte[]))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteBytes);
			}
			if (type == typeof(Type))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteType);
			}
			if (type == typeof(bool?))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteNullableBoolean);
			}
			if (type == typeof(uint[]))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteUInt32Array);
			}
			if (type == typeof(List<uint>))
			{
				return new ProtoTypeModel.ValueWriter(ProtoTypeModel.WriteUInt32List);
			}
			throw new ArgumentException(global::Text2.Messages2.UnsupportedTypeMessage() + type.Name);
		}

		/// <summary>
		/// Each writer unboxes with a direct cast, so the boxed value must be exactly the declared
		/// type; for example, a boxed int passed to WriteInt16 throws InvalidCastException.
		/// </summary>
		public static void WriteBoolean(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteBoolean((bool)value, writer);
		}

		public static void WriteByte(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteByte((byte)value, writer);
		}

		public static void WriteBytes(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteBytes((byte[])value, writer);
		}

		public static void WriteDouble(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteDouble((double)value, writer);
		}

		public static void WriteInt16(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteInt16((short)value, writer);
		}

		public static void WriteInt32(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteInt32((int)value, writer);
		}

		public static void WriteInt64(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteInt64((long)value, writer);
		}

		public static void WriteSByte(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteSByte((sbyte)value, writer);
		}

		public static void WriteSingle(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteSingle((float)value, writer);
		}

		public static void WriteString(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteString((string)value, writer);
		}

		public static void WriteType(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteType((Type)value, writer);
		}

		public static void WriteUInt16(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteUInt16((ushort)value, writer);
		}

		public static void WriteUInt32(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteUInt32((uint)value, writer);
		}

		public static void WriteUInt64(object value, ProtoWriter writer)
		{
			ProtoWriter.WriteUInt64((ulong)value, writer);
		}

		public static void WriteObject(object value, ProtoWriter writer, int key = -1)
		{
			ProtoWriter.WriteObject((ulong)value, key, writer);
		}

		/// <summary>
		/// Writes only when the value holds a bool and writes nothing for null.
		/// </summary>
		public static void WriteNullableBoolean(object value, ProtoWriter writer)
		{
			bool? flag = (bool?)value;
			if (flag != null)
			{
				ProtoWriter.WriteBoolean((bool)value, writer);
			}
		}

		/// <summary>
		/// Writes a sub-item holding field 1 with the element count, then one field 2 per element
		/// in index order; for example, {7, 9} gives count 2, then 7, then 9. Elements must be
		/// boxed uint.
		/// </summary>
		public static void WriteUInt32Array(object value, ProtoWriter writer)
		{
			Array array = value as Array;
			SubItemToken token = ProtoWriter.StartSubItem(value, writer);
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoTypeModel.WriteInt32(array.Length, writer);
			Array array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				object item = array2.GetValue(i);
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoTypeModel.WriteUInt32(item, writer);
			}
			ProtoWriter.EndSubItem(token, writer);
		}

		/// <summary>
		/// Same layout as WriteUInt32Array: field 1 carries Count, then one field 2 per item.
		/// </summary>
		public static void WriteUInt32List(object value, ProtoWriter writer)
		{
			System.Collections.IList list = value as System.Collections.IList;
			SubItemToken token = ProtoWriter.StartSubItem(value, writer);
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoTypeModel.WriteInt32(list.Count, writer);
			foreach (object item in list)
			{
				ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
				ProtoTypeModel.WriteUInt32(item, writer);
			}
			ProtoWriter.EndSubItem(token, writer);
		}

		/// <summary>
		/// Reader counterpart of GetValueWriter with the same type list except byte[], which has no
		/// reader here and throws like any unlisted type.
		/// </summary>
		private static ProtoTypeModel.ValueReader GetValueReader(Type type)
		{
			if (type == typeof(int))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadInt32);
			}
			if (type == typeof(string))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadString);
			}
			if (type == typeof(float))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadSingle);
			}
			if (type == typeof(long))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadInt64);
			}
			if (type == typeof(double))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadDouble);
			}
			if (type == typeof(bool))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadBoolean);
			}
			if (type == typeof(short))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadInt16);
			}
			if (type == typeof(ushort))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadUInt16);
			}
			if (type == typeof(uint))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadUInt32);
			}
			if (type == typeof(ulong))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadUInt64);
			}
			if (type == typeof(byte))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadByte);
			}
			if (type == typeof(sbyte))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadSByte);
			}
			if (type == typeof(Type))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadType);
			}
			if (type == typeof(bool?))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadNullableBoolean);
			}
			if (type == typeof(uint[]))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadUInt32Array);
			}
			if (type == typeof(List<uint>))
			{
				return new ProtoTypeModel.ValueReader(ProtoTypeModel.ReadUInt32List);
			}
			throw new ArgumentException(global::Text2.Messages2.UnsupportedTypeMessage() + type.Name);
		}

		public static object ReadBoolean(ProtoReader reader)
		{
			return reader.ReadBoolean();
		}

		public static object ReadByte(ProtoReader reader)
		{
			return reader.ReadByte();
		}

		public static object ReadDouble(ProtoReader reader)
		{
			return reader.ReadDouble();
		}

		public static object ReadInt16(ProtoReader reader)
		{
			return reader.ReadInt16();
		}

		public static object ReadInt32(ProtoReader reader)
		{
			return reader.ReadInt32();
		}

		public static object ReadInt64(ProtoReader reader)
		{
			return reader.ReadInt64();
		}

		public static object ReadSByte(ProtoReader reader)
		{
			return reader.ReadSByte();
		}

		public static object ReadSingle(ProtoReader reader)
		{
			return reader.ReadSingle();
		}

		public static object ReadString(ProtoReader reader)
		{
			return reader.ReadString();
		}

		public static object ReadType(ProtoReader reader)
		{
			return reader.ReadType();
		}

		public static object ReadUInt16(ProtoReader reader)
		{
			return reader.ReadUInt16();
		}

		public static object ReadUInt32(ProtoReader reader)
		{
			return reader.ReadUInt32();
		}

		public static object ReadUInt64(ProtoReader reader)
		{
			return reader.ReadUInt64();
		}

		/// <summary>
		/// Always returns a non-null bool?, wrapping whatever boolean was read.
		/// </summary>
		public static object ReadNullableBoolean(ProtoReader reader)
		{
			return new bool?(reader.ReadBoolean());
		}

		/// <summary>
		/// Reads the count from the first field without checking its tag, then takes every further
		/// field as a uint element. A negative count, more elements than declared, or fewer all
		/// throw ProtoException; for example, count 3 with two elements read throws the
		/// fewer-elements error after the sub-item ends.
		/// </summary>
		public static object ReadUInt32Array(ProtoReader reader)
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			reader.ReadFieldHeader();
			int count = reader.ReadInt32();
			if (count < 0)
			{
				throw new ProtoException("Invalid element count: " + count);
			}
			List<uint> items = new List<uint>();
			while (reader.ReadFieldHeader() > 0)
			{
				// Checked before the element is read, so the error is raised on the first extra
				// element.
				if (items.Count >= count)
				{
					throw new ProtoException("More elements than the declared count: " + count);
				}
				object obj = ProtoTypeModel.ReadUInt32(reader);
				items.Add((uint)obj);
			}
			ProtoReader.EndSubItem(token, reader);
			if (items.Count != count)
			{
				throw new ProtoException("Fewer elements than the declared count: " + count);
			}
			uint[] array = items.ToArray();
			return array;
		}

		/// <summary>
		/// Same layout as ReadUInt32Array, but only a negative count is rejected; the number of
		/// elements actually read is not compared with the declared count.
		/// </summary>
		public static object ReadUInt32List(ProtoReader reader)
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			reader.ReadFieldHeader();
			int count = reader.ReadInt32();
			if (count < 0)
			{
				throw new ProtoException("Invalid element count: " + count);
			}
			List<uint> list = new List<uint>();
			while (reader.ReadFieldHeader() > 0)
			{
				object item = ProtoTypeModel.ReadUInt32(reader);
				list.Add((uint)item);
			}
			ProtoReader.EndSubItem(token, reader);
			return list;
		}

		/// <summary>
		/// Flags consulted while building member tables and while writing values.
		/// </summary>
		private sealed class ModelOptions
		{
			public bool SkipDefaultValues;

			public bool IncludeReadOnly;
		}

		/// <summary>
		/// One cached read entry; Metadata holds the member's default value as reported by
		/// TypeHelper.
		/// </summary>
		private struct ReadMember
		{
			public int Tag;

			public TypeHelper.SetterDelegate Setter;

			public ProtoTypeModel.ValueReader Reader;

			public object Metadata;
		}

		private delegate object ValueReader(ProtoReader reader);

		/// <summary>
		/// One cached write entry; DefaultValue is compared with the current value to decide
		/// whether the member is written.
		/// </summary>
		private struct WriteMember
		{
			public int Tag;

			public TypeHelper.GetterDelegate Getter;

			public ProtoTypeModel.ValueWriter Writer;

			public WireType WireType;

			public object DefaultValue;
		}

		private delegate void ValueWriter(object value, ProtoWriter writer);
	}
}
