/*
 * Copies an ArrayList into a List<T>, casting each element in order; a non-T element throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FacebookIntegration
{
	public static class ArrayListExtensions
	{
		public static List<T> ToTypedList<T>(this ArrayList list)
		{
			List<T> ret = new List<T>(list.Count);
			foreach (T obj in list)
			{
				ret.Add((T)obj);
			}

			return ret;
		}
	}
}
