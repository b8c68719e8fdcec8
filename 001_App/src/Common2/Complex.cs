using System;
using System.Globalization;

namespace Common2
{
	/// <summary>
	/// A pair of floats, such as a 2D position or size. A() reads the first and a() the second.
	/// </summary>
	[Serializable]
	public struct Complex
	{
		private float first;
		private float second;

		public Complex(float first, float second)
		{
			this.first = first;
			this.second = second;
		}

		public float A()
		{
			return first;
		}

		public float a()
		{
			return second;
		}

		/// <summary>
		/// Reads the form ToString writes, "(first, second)"; the brackets are optional. Numbers use
		/// the invariant culture. Text without a comma throws FormatException.
		/// </summary>
		public static Complex A(string text)
		{
			string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
			if (2 != parts.Length)
			{
				throw new FormatException(text);
			}
			return new Complex(float.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture), float.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The two values as a new array { first, second }.
		/// </summary>
		public static explicit operator float[](Complex value)
		{
			return new float[] { value.first, value.second };
		}

		public static bool operator ==(Complex left, Complex right)
		{
			return left.first == right.first && left.second == right.second;
		}

		public static bool operator !=(Complex left, Complex right)
		{
			return !(left == right);
		}

		public override bool Equals(object o)
		{
			return o is Complex && this == (Complex)o;
		}

		public override int GetHashCode()
		{
			return first.GetHashCode() ^ (second.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", first, second);
		}
	}
}
