/*
 * A pseudo-random generator whose NextUInt mixes three recurrences into one 32-bit output. The
 * public methods map that output to ranges, non-negative ints, bytes and doubles. Equal seeds give
 * equal sequences, because only _x depends on the seed.
 */
using System;

namespace Algorithms
{
	/// <summary>
	/// RNG based on KISS99 by G.Marsaglia
	/// </summary>
	public class XorShiftRandom
	{
		private uint _x;
		private uint _y;
		private uint _z1, _z2;

		public XorShiftRandom()
			: this(Environment.TickCount)
		{
		}

		public XorShiftRandom(int seed)
		{
			_x = (uint)seed;
			_y = 987654321;
			_z1 = 43219876;
			_z2 = 6543217;
		}

		private uint NextUInt()
		{
			// Runs a linear congruential step on _x, a xorshift on _y and multiply-with-carry on
			// _z1 with _z2 as the carry. The product's low 32 bits become _z1 and its high 32 bits
			// the new carry, and the three are summed modulo 2^32.
			_x = (314527869 * _x + 1234567);
			_y ^= (_y << 5); _y ^= (_y >> 7); _y ^= (_y << 22);
			ulong t = 4294584393UL * _z1 + _z2;
			_z2 = (uint)(t >> 32);
			_z1 = (uint)t;

			return (_x + _y + _z1);
		}

		public virtual int NextInRange(int minValue, int maxValue)
		{
			if (minValue > maxValue)
			{
				throw new ArgumentOutOfRangeException("minValue");
			}

			// maxValue is exclusive. The uint cast keeps the width right even when the int
			// subtraction wraps: int.MinValue to int.MaxValue gives 4294967295. A width of 1, as
			// in (5, 6), always returns minValue.
			uint range = (uint)(maxValue - minValue);
			if (range <= 1)
			{
				return minValue;
			}
			else
			{
				return minValue + (int)(NextUInt() % range);
			}
		}

		public virtual int NextBelow(int maxValue)
		{
			if (maxValue < 0)
			{
				throw new ArgumentOutOfRangeException("maxValue");
			}
			if (maxValue <= 0)
			{
				return 0;
			}
			else
			{
				return (int)(((long)NextUInt()) % maxValue);
			}
		}

		public virtual int NextInt()
		{
			// Rejects int.MinValue, which has no positive counterpart, then negates negatives
			// without a branch. For -5, negator is -1, -5 ^ -1 is 4, and adding 1 gives 5.
			int v = (int)NextUInt();
			while (v == int.MinValue)
			{
				v = (int)NextUInt();
			}
			int negator = v >> 31;
			v ^= negator;
			return v + (negator & 1);
		}

		public virtual void NextBytes(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			int i = 0;
			uint r;

			// Whole four-byte groups are written high byte first. Leftover bytes come from one
			// extra sample, low byte first, so a 6-byte buffer uses two samples.
			for (int loops = 0; loops < buffer.Length >> 2; loops++)
			{
				r = NextUInt();
				buffer[i++] = (byte)(r >> 24);
				buffer[i++] = (byte)(r >> 16);
				buffer[i++] = (byte)(r >> 8);
				buffer[i++] = (byte)r;
			}

			if (i == buffer.Length) return;

			r = NextUInt();
			while (i < buffer.Length)
			{
				buffer[i++] = (byte)r;
				r >>= 8;
			}
		}

		public virtual double NextDouble()
		{
			return SampleDouble();
		}

		protected virtual double SampleDouble()
		{
			// Get 53 bits from two samples. 
			uint a = NextUInt() >> 6;
			uint b = NextUInt() >> 5;
			// a keeps 26 bits and b keeps 27, so a*2^27 + b is a 53-bit integer, and dividing by
			// 2^53 gives a double in [0, 1).
			return ((a * 134217728.0) + b) / (9007199254740992.0);
		}
	}
}
