namespace App.Threading {
	using System;
	using Logging;

	/// <summary>
	/// Property bag.
	/// </summary>
	[Serializable]
	public sealed class Section : Node {
		/// <summary>
		/// Gets a value converted to the given type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key">Key of the metadata variable.</param>
		/// <returns></returns>
		public T GetValue<T>(string key) {
			object unBoxedValue = this[key];
			// Convert.ChangeType throws when no conversion exists, or when the value is null and T
			// is a value type. Strings are parsed with the current culture.
			return (T)Convert.ChangeType(unBoxedValue, typeof(T));
		}

		/// <summary>
		/// Name of the section.
		/// </summary>
		public string Name { get; internal set; }
	}
}
