namespace App.Core
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Type tests and a combined hash code.
	/// </summary>
	public static class TypeUtil
	{
		/// <summary>
		/// True when o is a T; false for null.
		/// </summary>
		public static bool Is<T>(object o)
		{
			return o is T;
		}

		/// <summary>
		/// True for values of the primitive types (bool, char and the built-in number types except
		/// decimal); false for null, strings and everything else.
		/// </summary>
		public static bool IsPrimitive(object value)
		{
			return null != value && value.GetType().IsPrimitive;
		}

		/// <summary>
		/// True when the text reads as a number in the invariant culture, e.g. "5205" or "-1.5".
		/// </summary>
		public static bool IsNumeric(string text)
		{
			double number;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		/// <summary>
		/// One hash code from all values, in order; a null value counts as 0. The same values in
		/// the same order always give the same hash.
		/// </summary>
		public static int A(object[] values)
		{
			unchecked
			{
				int hash = 17;
				foreach (object value in values)
				{
					hash = hash * 31 + (null == value ? 0 : value.GetHashCode());
				}
				return hash;
			}
		}
	}
}
