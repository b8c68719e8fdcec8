using System;

namespace Common2
{
	/// <summary>
	/// Float helpers.
	/// </summary>
	public static class FloatMath
	{
		/// <summary>
		/// Largest difference at which B(float, float) counts two values as equal.
		/// </summary>
		private const float Epsilon = 1e-5f;

		/// <summary>
		/// Absolute value.
		/// </summary>
		public static float A(float value)
		{
			return Math.Abs(value);
		}

		/// <summary>
		/// Square root.
		/// </summary>
		public static float a(float value)
		{
			return (float)Math.Sqrt(value);
		}

		/// <summary>
		/// True when the two values differ by at most Epsilon.
		/// </summary>
		public static bool B(float left, float right)
		{
			return Math.Abs(left - right) <= Epsilon;
		}

		/// <summary>
		/// Linear interpolation: t 0 gives from, t 1 gives to; t is not clamped.
		/// </summary>
		public static float B(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		/// <summary>
		/// Sine of an angle in radians.
		/// </summary>
		public static float C(float radians)
		{
			return (float)Math.Sin(radians);
		}

		/// <summary>
		/// Nearest whole number; halves go to the even number.
		/// </summary>
		public static int e(float value)
		{
			return (int)Math.Round(value);
		}

		/// <summary>
		/// Fractional part, keeping the sign: 2.25 gives 0.25 and -2.25 gives -0.25.
		/// </summary>
		public static float G(float value)
		{
			return value % 1f;
		}

		/// <summary>
		/// Smallest whole number not below value: 7.5 gives 8.
		/// </summary>
		public static long CeilToLong(float value)
		{
			return (long)Math.Ceiling(value);
		}
	}
}
