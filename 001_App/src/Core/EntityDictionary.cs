/*
 * Maps BlockId to model entities and can return the values sorted in a read-only list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Algorithms;

using Sessions;

namespace Core
{
	/// <typeparam name="T0"></typeparam>
	internal class EntityDictionary<T0> : Dictionary<BlockId, T0> where T0 : ModelEntity
	{
		#region API

		/// <summary>
		/// Gets the values.
		/// </summary>
		/// <returns>The values.</returns>
		public IList<T0> GetSortedValues ()
		{
			var values = base.Values.ToArray ();
			// Array.Sort orders the values ascending by Score through ModelEntity.CompareTo, and
			// it is unstable for equal scores.
			Array.Sort (values);
			return new ReadOnlyList2<T0> (values.ToList ());
		}

		#endregion
	}
}
