using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Algorithms
{
	/// <summary>
	/// A read-only view of a list. Every change through it throws NotSupportedException.
	/// </summary>
	public class ReadOnlyList2<T> : ReadOnlyCollection<T>
	{
		/// <summary>
		/// Wraps the list itself, so later changes to it show through.
		/// </summary>
		public ReadOnlyList2(IList<T> list) : base(list)
		{
		}

		/// <summary>
		/// With copy set, wraps a copy taken now, so later changes to the list do not show.
		/// </summary>
		public ReadOnlyList2(IList<T> list, bool copy) : base(copy ? new List<T>(list) : list)
		{
		}
	}
}
