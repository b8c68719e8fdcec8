namespace Behaviors {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Converts objects to and from the EditorVariables formatted strings
	/// </summary>
	public sealed class Serializer {
		/// <summary>
		/// Settings used when none are given
		/// </summary>
		private readonly SerializerOptions defaultOptions;

		/// <summary>
		/// Writers and readers for a type are registered together. HasConverter only checks
		/// writers.
		/// </summary>
		private readonly Algorithms.SynchronizedDictionary<System.Type, ValueConverter2> writers = new Algorithms.SynchronizedDictionary<System.Type, ValueConverter2>();
		private readonly Algorithms.SynchronizedDictionary<System.Type, StringParser> readers = new Algorithms.SynchronizedDictionary<System.Type, StringParser>();

		/// <summary>
		/// Creates a serializer
		/// </summary>
		/// <param name="settings">Default settings</param>
		public Serializer(SerializerOptions settings = null) {
			defaultOptions = settings ?? new SerializerOptions();
		}

		/// <summary>
		/// Register a serialization callback pair for a type
		/// </summary>
		/// <param name="type">The type</param>
		/// <param name="serializationCallback"></param>
		/// <param name="parserFunction"></param>
		public void RegisterConverter(Type type, ValueConverter2 serializationCallback, StringParser parserFunction) {
			// All three arguments are checked before either dictionary is touched, so a null never
			// leaves half a pair.
			if (type == null) {
				throw new ArgumentNullException(Text2.Messages2.TypeParameterName());
			}
			if (serializationCallback == null) {
				throw new ArgumentNullException(Text2.Messages2.WriterParameterName());
			}
			if (parserFunction == null) {
				throw new ArgumentNullException(Text2.Messages2.ReaderParameterName());
			}

			writers.Add(type, serializationCallback);
			readers.Add(type, parserFunction);

			// Need to clear the Encoders cache because type is now properly supported
			JsonSerializer.ClearCache();

			// Need to clear the Decoders cache because type is now properly supported
			App.Threading.ObjectReader.ClearCache();
		}

		/// <summary>
		/// Whether SerializationCallback is bound to the type
		/// </summary>
		/// <param name="type">To check</param>
		/// <returns>Whether SerializationCallback is bound to the type</returns>
		public bool HasConverter(Type type) {
			return writers.ContainsKey(type);
		}

		/// <summary>
		/// Gets SerializationCallback of a type
		/// </summary>
		/// <param name="type">For which SerializationCallback</param>
		/// <returns>SerializationCallback or null</returns>
		public ValueConverter2 GetWriter(Type type) {
			ValueConverter2 encoder;
			// Leaves the result null when no writer is registered for the type.
			writers.TryGetValue(type, out encoder);
			return encoder;
		}

		/// <summary>
		/// Serialize a object into the formatted string.
		/// </summary>
		/// <param name="value">To be serialized</param>
		/// <returns>The serialized string</returns>
		public string Serialize(object value) {
			return this.SerializeWith(value, defaultOptions);
		}

		/// <summary>
		/// Serialize a object into the formatted string.
		/// </summary>
		/// <param name="value">To be serialized</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>The serialized string</returns>
		public string SerializeWith(object value, SerializerOptions converterSettings) {
			JsonSerializer.SerializerOptions settings = new JsonSerializer.SerializerOptions {
				IncludeUnmarked = converterSettings.SkipNulls,
				IgnoreDefaultValues = converterSettings.EscapeStrings,
				IncludeNulls = converterSettings.SortKeys,
				IgnoreReadOnly = converterSettings.SpaceAroundEquals,
				EscapeNonAscii = !converterSettings.IncludeEmpty,
				UseUtc = !converterSettings.KeepComments,
			};

			// A null value gives the null text without using any writer.
			if (value == null) {
				return Text2.Messages2.NullText();
			}

			// A new writer is made per call over the shared writers dictionary, so converters
			// registered later apply to later calls.
			JsonSerializer simpleTypeEncoder = new JsonSerializer(settings, writers);
			string result = simpleTypeEncoder.Serialize(value);
			return result;
		}

		/// <summary>
		/// Parses a formatted string without converting it to a type
		/// </summary>
		/// <param name="serializedString">Formatted string</param>
		/// <returns>Parsed data</returns>
		public object Deserialize(string serializedString) {
			// Always uses the default options. There is no per-call setting here.
			JsonReader graph = new JsonReader(serializedString, defaultOptions.InvariantNumbers);
			return graph.Parse();
		}

		/// <summary>
		/// Formats a serialized string for reading
		/// </summary>
		/// <param name="serializedString">Formatted string</param>
		/// <returns>Indented string</returns>
		public string Prettify(string serializedString) {
			return TextFormatter.Prettify(serializedString);
		}

		/// <summary>
		/// Copies a value by serializing and deserializing it
		/// </summary>
		/// <typeparam name="T">Type</typeparam>
		/// <param name="value">Value to copy</param>
		/// <returns>The copy</returns>
		public T SerializeTyped<T>(T value) {
			// Both steps use the default options, so the copy holds only what the text form
			// carries.
			return this.DeserializeTyped<T>(this.Serialize(value));
		}

		/// <summary>
		/// Deserialize a formatted string into a given type
		/// </summary>
		/// <typeparam name="T">Type</typeparam>
		/// <param name="serializedString">Formatted string</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Deserialized object</returns>
		public T DeserializeTyped<T>(string serializedString, SerializerOptions converterSettings = null) {
			// The cast throws when the result is not a T, or when it is null and T is a value
			// type.
			return (T)this.DeserializeAs(serializedString, typeof(T), converterSettings);
		}

		/// <summary>
		/// Deserialize a formatted string into a given type
		/// </summary>
		/// <param name="serializedString">Formatted string</param>
		/// <param name="type">To convert to</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Deserialized object</returns>
		public object DeserializeAs(string serializedString, Type type, SerializerOptions converterSettings = null) {
			SerializerOptions settings = converterSettings ?? defaultOptions;

			JsonReader decoder = new JsonReader(serializedString, settings.InvariantNumbers);
			object parsed = decoder.Parse();

			return this.ConvertObject(parsed, type, settings);
		}

		/// <summary>
		/// Converts parsed data into a given type
		/// </summary>
		/// <param name="parsed">Parsed data</param>
		/// <param name="type">To convert to</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Converted object</returns>
		public object ConvertObject(object parsed, Type type, SerializerOptions converterSettings = null) {
			SerializerOptions settings = converterSettings ?? defaultOptions;

			Logging.ValueConverter.ConverterOptions options = new Logging.ValueConverter.ConverterOptions {
				StrictTypes = !settings.SkipNulls,
				SkipEmptyValues = !settings.KeepComments,
				LowerCaseKeys = settings.InvariantNumbers,
			};

			// A new reader is made per call over the shared readers dictionary.
			App.Threading.ObjectReader typeEncoder = new App.Threading.ObjectReader(options, this.readers);

			object value = ((Logging.ValueConverter)typeEncoder).Convert(parsed, type);
			return value;
		}

		/// <summary>
		/// Deserialize a formatted string into a list of sections
		/// </summary>
		/// <param name="serializedString">Formatted string</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Sections</returns>
		public List<App.Threading.Section> ReadSections(string serializedString, SerializerOptions converterSettings = null) {
			return this.ReadValue<List<App.Threading.Section>>(serializedString, converterSettings);
		}

		/// <summary>
		/// Deserialize a formatted string into a section
		/// </summary>
		/// <param name="serializedString">Formatted string</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Section</returns>
		public App.Threading.Section ReadSection(string serializedString, SerializerOptions converterSettings = null) {
			return this.ReadValue<App.Threading.Section>(serializedString, converterSettings);
		}

		/// <summary>
		/// Deserialize a formatted string into a given type
		/// </summary>
		/// <typeparam name="T">Type</typeparam>
		/// <param name="serializedString">Formatted string</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Deserialized object</returns>
		public T ReadValue<T>(string serializedString, SerializerOptions converterSettings = null) {
			SerializerOptions settings = converterSettings != null ? converterSettings : defaultOptions;

			// Only LowerCaseKeys is set here, and the other converter options keep their defaults.
			// It is also passed as the parser's number flag, since it equals InvariantNumbers.
			Logging.ValueConverter.ConverterOptions converterData = new Logging.ValueConverter.ConverterOptions {
				LowerCaseKeys = settings.InvariantNumbers,
			};

			JsonReader decoder = new JsonReader(serializedString, converterData.LowerCaseKeys);
			object parsed = decoder.Parse();

			App.Threading.DictionaryValueConverter typeEncoder = new App.Threading.DictionaryValueConverter(converterData, this.readers);
			return (T)typeEncoder.Convert(parsed, typeof(T));
		}

		/// <summary>
		/// Applies a formatted section to an existing object
		/// </summary>
		/// <param name="oldValue">Object to fill</param>
		/// <param name="serializedString">Formatted string</param>
		/// <param name="converterSettings">Serialization settings</param>
		/// <returns>Resulting object, or null when the string holds no section</returns>
		public object WriteSection(object oldValue, string serializedString, SerializerOptions converterSettings = null) {
			SerializerOptions settings = converterSettings != null ? converterSettings : defaultOptions;

			Logging.ValueConverter.ConverterOptions options = new Logging.ValueConverter.ConverterOptions {
				StrictTypes = !settings.SkipNulls,
				SkipEmptyValues = !settings.KeepComments,
				LowerCaseKeys = settings.InvariantNumbers,
			};

			// Parsed data that is not a Section, such as a list or a plain value, returns null
			// before any conversion runs.
			App.Threading.Section section = new JsonReader(serializedString, settings.InvariantNumbers).Parse() as App.Threading.Section;
			if (section == null) {
				return null;
			}

			App.Threading.ObjectReader typeEncoder = new App.Threading.ObjectReader(options, this.readers);
			// Converts into the given oldValue rather than into a new instance of a type.
			return typeEncoder.Convert(oldValue, (Logging.Node)section);
		}
	}
}
