namespace Behaviors {
	using System.Collections.Generic;

	/// <summary>
	/// Helpers over collections.
	/// </summary>
	public static class CollectionExtensions {
		/// <summary>
		/// The items' ToString values joined by separator; a null item gives an empty part.
		/// </summary>
		public static string Join<T>(IEnumerable<T> items, string separator) {
			return string.Join(separator, items);
		}

		/// <summary>
		/// Null when item is not in stack, false when it is the bottom entry, true when at least one
		/// entry lies beneath it.
		/// </summary>
		public static bool? IsNotBottom<T>(Stack<T> stack, T item) {
			// Stack enumerates from the top, so the bottom entry comes last.
			int index = 0;
			int found = -1;
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			foreach (T entry in stack) {
				if (-1 == found && comparer.Equals(entry, item)) {
					found = index;
				}
				index++;
			}
			if (-1 == found) {
				return null;
			}
			return found < index - 1;
		}
	}
}
