using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Algorithms
{
	/// <summary>
	/// Query helpers over sequences, called as plain static methods. Filters, projections and
	/// orderings are lazy and read the source when enumerated; the others read it at once.
	/// </summary>
	public static class Enumerables
	{
		public static IEnumerable<T> Where<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source)
			{
				if (predicate(item)) yield return item;
			}
		}

		public static IEnumerable<TResult> Select<T, TResult>(IEnumerable<T> source, Func<T, TResult> selector)
		{
			foreach (T item in source)
			{
				yield return selector(item);
			}
		}

		public static IEnumerable<TResult> SelectMany<T, TItem, TResult>(IEnumerable<T> source, Func<T, IEnumerable<TItem>> itemsSelector, Func<T, TItem, TResult> resultSelector)
		{
			foreach (T item in source)
			{
				foreach (TItem inner in itemsSelector(item))
				{
					yield return resultSelector(item, inner);
				}
			}
		}

		public static IEnumerable<T> Cast<T>(IEnumerable source)
		{
			foreach (object item in source)
			{
				yield return (T)item;
			}
		}

		/// <summary>
		/// Skips the items that are not a T, nulls included.
		/// </summary>
		public static IEnumerable<T> OfType<T>(IEnumerable source)
		{
			foreach (object item in source)
			{
				if (item is T) yield return (T)item;
			}
		}

		public static int Count<T>(IEnumerable<T> source)
		{
			ICollection<T> collection = source as ICollection<T>;
			if (collection != null) return collection.Count;
			int count = 0;
			using (IEnumerator<T> e = source.GetEnumerator())
			{
				while (e.MoveNext()) count++;
			}
			return count;
		}

		public static int Count<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			int count = 0;
			foreach (T item in source)
			{
				if (predicate(item)) count++;
			}
			return count;
		}

		public static bool Any<T>(IEnumerable<T> source)
		{
			using (IEnumerator<T> e = source.GetEnumerator())
			{
				return e.MoveNext();
			}
		}

		public static bool Any<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source)
			{
				if (predicate(item)) return true;
			}
			return false;
		}

		/// <summary>
		/// Compares with the default equality comparer of T.
		/// </summary>
		public static bool Contains<T>(IEnumerable<T> source, T value)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			foreach (T item in source)
			{
				if (comparer.Equals(item, value)) return true;
			}
			return false;
		}

		/// <summary>
		/// Throws InvalidOperationException when the sequence is empty.
		/// </summary>
		public static T First<T>(IEnumerable<T> source)
		{
			foreach (T item in source)
			{
				return item;
			}
			throw new InvalidOperationException("The sequence is empty.");
		}

		/// <summary>
		/// Throws InvalidOperationException when no item matches.
		/// </summary>
		public static T First<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source)
			{
				if (predicate(item)) return item;
			}
			throw new InvalidOperationException("No item matches the predicate.");
		}

		public static T FirstOrDefault<T>(IEnumerable<T> source)
		{
			foreach (T item in source)
			{
				return item;
			}
			return default(T);
		}

		public static T FirstOrDefault<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source)
			{
				if (predicate(item)) return item;
			}
			return default(T);
		}

		public static T FirstOrNull<T>(IEnumerable<T> source, Func<T, bool> predicate) where T : class
		{
			foreach (T item in source)
			{
				if (predicate(item)) return item;
			}
			return null;
		}

		/// <summary>
		/// Throws InvalidOperationException when the sequence is empty.
		/// </summary>
		public static T Last<T>(IEnumerable<T> source)
		{
			bool found = false;
			T last = default(T);
			foreach (T item in source)
			{
				last = item;
				found = true;
			}
			if (!found) throw new InvalidOperationException("The sequence is empty.");
			return last;
		}

		public static T LastOrDefault<T>(IEnumerable<T> source)
		{
			T last = default(T);
			foreach (T item in source)
			{
				last = item;
			}
			return last;
		}

		/// <summary>
		/// The default for an empty sequence; throws InvalidOperationException for more than one
		/// item.
		/// </summary>
		public static T SingleOrDefault<T>(IEnumerable<T> source)
		{
			using (IEnumerator<T> e = source.GetEnumerator())
			{
				if (!e.MoveNext()) return default(T);
				T item = e.Current;
				if (e.MoveNext()) throw new InvalidOperationException("The sequence has more than one item.");
				return item;
			}
		}

		public static long Sum<T>(IEnumerable<T> source, Func<T, long> selector)
		{
			long sum = 0L;
			foreach (T item in source)
			{
				sum += selector(item);
			}
			return sum;
		}

		public static List<T> ToList<T>(IEnumerable<T> source)
		{
			return new List<T>(source);
		}

		public static T[] ToArray<T>(IEnumerable<T> source)
		{
			return new List<T>(source).ToArray();
		}

		/// <summary>
		/// Reads the whole sequence into a new list, so later changes to the source do not reach it.
		/// </summary>
		public static List<T> Materialize<T>(IEnumerable<T> source)
		{
			return new List<T>(source);
		}

		/// <summary>
		/// Any: true when some item matches.
		/// </summary>
		public static bool a<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return Any(source, predicate);
		}

		/// <summary>
		/// Sum of the selected long values.
		/// </summary>
		public static long a<T>(IEnumerable<T> source, Func<T, long> selector)
		{
			return Sum(source, selector);
		}

		/// <summary>
		/// ThenByDescending: a further key, larger first, for items equal on the earlier keys.
		/// </summary>
		public static LazySequence<T> a<T, TKey>(LazySequence<T> source, Func<T, TKey> keySelector)
		{
			return source.ThenBy(keySelector, true);
		}

		/// <summary>
		/// Any: true when the sequence has an item.
		/// </summary>
		public static bool A<T>(IEnumerable<T> source)
		{
			return Any(source);
		}

		/// <summary>
		/// Cast: each item cast to T; an item of another type throws InvalidCastException.
		/// </summary>
		public static IEnumerable<T> A<T>(IEnumerable source)
		{
			return Cast<T>(source);
		}

		/// <summary>
		/// Contains, with the default equality comparer of T.
		/// </summary>
		public static bool A<T>(IEnumerable<T> source, T value)
		{
			return Contains(source, value);
		}

		/// <summary>
		/// Concat: the items of first, then those of second.
		/// </summary>
		public static IEnumerable<T> A<T>(IEnumerable<T> first, IEnumerable<T> second)
		{
			foreach (T item in first)
			{
				yield return item;
			}
			foreach (T item in second)
			{
				yield return item;
			}
		}

		/// <summary>
		/// All: true when every item matches, so also for an empty sequence.
		/// </summary>
		public static bool A<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source)
			{
				if (!predicate(item)) return false;
			}
			return true;
		}

		/// <summary>
		/// GroupBy: one group per key, in the order each key first appears, holding its items in
		/// source order.
		/// </summary>
		public static IEnumerable<NamedItem<TKey, T>> A<T, TKey>(IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			foreach (IGrouping<TKey, T> group in Enumerable.GroupBy(source, keySelector))
			{
				yield return new NamedItem<TKey, T>(group.Key, group);
			}
		}

		/// <summary>
		/// ThenBy: a further key, smaller first, for items equal on the earlier keys.
		/// </summary>
		public static LazySequence<T> A<T, TKey>(LazySequence<T> source, Func<T, TKey> keySelector)
		{
			return source.ThenBy(keySelector, false);
		}

		/// <summary>
		/// First item that matches; throws InvalidOperationException when none does.
		/// </summary>
		public static T b<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return First(source, predicate);
		}

		/// <summary>
		/// Sum of the selected int values.
		/// </summary>
		public static int b<T>(IEnumerable<T> source, Func<T, int> selector)
		{
			int sum = 0;
			foreach (T item in source)
			{
				sum += selector(item);
			}
			return sum;
		}

		/// <summary>
		/// OrderBy: sorted by the key, smaller first; equal keys keep source order.
		/// </summary>
		public static LazySequence<T> b<T, TKey>(IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			return new LazySequence<T>(Enumerable.OrderBy(source, keySelector));
		}

		/// <summary>
		/// Count of the items.
		/// </summary>
		public static int B<T>(IEnumerable<T> source)
		{
			return Count(source);
		}

		/// <summary>
		/// OfType: only the items that are a T.
		/// </summary>
		public static IEnumerable<T> B<T>(IEnumerable source)
		{
			return OfType<T>(source);
		}

		/// <summary>
		/// Count of the items that match.
		/// </summary>
		public static int B<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return Count(source, predicate);
		}

		/// <summary>
		/// First item; throws InvalidOperationException when the sequence is empty.
		/// </summary>
		public static T c<T>(IEnumerable<T> source)
		{
			return First(source);
		}

		/// <summary>
		/// Select: each item mapped through the selector.
		/// </summary>
		public static IEnumerable<TResult> c<T, TResult>(IEnumerable<T> source, Func<T, TResult> selector)
		{
			return Select(source, selector);
		}

		/// <summary>
		/// Union: the items of first, then those of second, each item once at its first position.
		/// </summary>
		public static IEnumerable<T> c<T>(IEnumerable<T> first, IEnumerable<T> second)
		{
			return C(A(first, second));
		}

		/// <summary>
		/// Distinct: each item once, at its first position, by the default equality comparer.
		/// </summary>
		public static IEnumerable<T> C<T>(IEnumerable<T> source)
		{
			HashSet<T> seen = new HashSet<T>();
			foreach (T item in source)
			{
				if (seen.Add(item)) yield return item;
			}
		}

		/// <summary>
		/// First item that matches, or the default of T when none does.
		/// </summary>
		public static T C<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return FirstOrDefault(source, predicate);
		}

		/// <summary>
		/// OrderByDescending: sorted by the key, larger first; equal keys keep source order.
		/// </summary>
		public static LazySequence<T> C<T, TKey>(IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			return new LazySequence<T>(Enumerable.OrderByDescending(source, keySelector));
		}

		/// <summary>
		/// Last item; throws InvalidOperationException when the sequence is empty.
		/// </summary>
		public static T d<T>(IEnumerable<T> source)
		{
			return Last(source);
		}

		/// <summary>
		/// Count of the items that match, as a long.
		/// </summary>
		public static long d<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			long count = 0L;
			foreach (T item in source)
			{
				if (predicate(item)) count++;
			}
			return count;
		}

		/// <summary>
		/// First item, or the default of T when the sequence is empty.
		/// </summary>
		public static T D<T>(IEnumerable<T> source)
		{
			return FirstOrDefault(source);
		}

		/// <summary>
		/// Last item that matches, or the default of T when none does.
		/// </summary>
		public static T D<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			T last = default(T);
			foreach (T item in source)
			{
				if (predicate(item)) last = item;
			}
			return last;
		}

		/// <summary>
		/// The items as a plain sequence, read from the source as they are enumerated.
		/// </summary>
		public static IEnumerable<T> G<T>(IEnumerable<T> source)
		{
			foreach (T item in source)
			{
				yield return item;
			}
		}

		/// <summary>
		/// Where: only the items that match.
		/// </summary>
		public static IEnumerable<T> H<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return Where(source, predicate);
		}

		/// <summary>
		/// ToArray: a new array of the items.
		/// </summary>
		public static T[] I<T>(IEnumerable<T> source)
		{
			return ToArray(source);
		}

		/// <summary>
		/// ToList: a new list of the items.
		/// </summary>
		public static List<T> i<T>(IEnumerable<T> source)
		{
			return ToList(source);
		}
	}
}
