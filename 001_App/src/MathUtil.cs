using System;
using System.Collections.Generic;

/// <summary>
/// Random picks. Calls without a Random of their own share one process-wide System.Random.
/// </summary>
public static class MathUtil
{
	private static readonly Random shared = new Random();

	/// <summary>
	/// A whole number from min to max, both included: Random(1, 3) gives 1, 2 or 3.
	/// </summary>
	public static int Random(int min, int max)
	{
		return shared.Next(min, max + 1);
	}

	/// <summary>
	/// A number from min (included) up to max (excluded); min when both are equal.
	/// </summary>
	public static double Random(double min, double max)
	{
		return min + shared.NextDouble() * (max - min);
	}

	/// <summary>
	/// A key drawn with chance proportional to its weight: weights 3 and 1 give the first key
	/// three times in four. Weights must not be negative; with no weight above zero the default
	/// of T is returned. A null random uses the shared one.
	/// </summary>
	public static T Random<T>(IDictionary<T, int> weights, Random random)
	{
		Dictionary<T, double> converted = new Dictionary<T, double>();
		foreach (KeyValuePair<T, int> pair in weights)
		{
			converted.Add(pair.Key, pair.Value);
		}
		return Random(converted, random);
	}

	/// <summary>
	/// A key drawn with chance proportional to its weight, as above, for fractional weights.
	/// </summary>
	public static T Random<T>(IDictionary<T, double> weights, Random random)
	{
		double total = 0d;
		foreach (KeyValuePair<T, double> pair in weights)
		{
			total += pair.Value;
		}
		double roll = (random ?? shared).NextDouble() * total;
		T last = default(T);
		foreach (KeyValuePair<T, double> pair in weights)
		{
			if (0d >= pair.Value)
			{
				continue;
			}
			if (roll < pair.Value)
			{
				return pair.Key;
			}
			roll -= pair.Value;
			last = pair.Key;
		}
		// Rounding can leave roll just above the last weight; the last weighted key takes it.
		return last;
	}

	/// <summary>
	/// One item of the sequence, each equally likely. An empty sequence throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static T PickRandom<T>(IEnumerable<T> items)
	{
		List<T> list = new List<T>(items);
		return list[shared.Next(list.Count)];
	}

	/// <summary>
	/// A non-negative random int, used to keep a URL from being served from a cache.
	/// </summary>
	public static int a()
	{
		return shared.Next();
	}
}
