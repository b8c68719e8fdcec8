/*
 * Base for typed identifiers that wrap one unsigned 32-bit value, with value equality, ordering,
 * hashing and equality operators against uint, int and other identifiers. Every comparison looks
 * only at Value, so two different subclasses holding the same number compare equal.
 */
namespace Core
{
	using System;
	using System.Globalization;

	public abstract class IdBase : IComparable
	{
		internal readonly uint Value;

		protected IdBase(uint o)
		{
			this.Value = o;
		}

		protected IdBase(string o)
		{
			// uint.Parse throws on text that is not a whole number from 0 to uint.MaxValue.
			this.Value = uint.Parse(o);
		}

		public override string ToString()
		{
			return string.Format(Text2.Messages2.FD(), this.Value);
		}

		public string ToInvariantString()
		{
			return this.Value.ToString(CultureInfo.InvariantCulture);
		}

		public int CompareTo(object o)
		{
			IdBase other = o as IdBase;
			int result;
			if (null != other)
			{
				result = this.Value.CompareTo(other.Value);
			}
			else
			{
				// A non-IdBase argument goes to uint.CompareTo(object), which accepts a boxed uint
				// or null and throws ArgumentException for any other type, such as a boxed int.
				result = this.Value.CompareTo(o);
			}
			return result;
		}

		public override bool Equals(object o)
		{
			bool result;
			if (o == null)
			{
				result = false;
			}
			else
			{
				IdBase other = o as IdBase;
				if (null != other)
				{
					result = this.Value.Equals(other.Value);
				}
				else
				{
					// A boxed uint with the same value is equal; a boxed int holding the same
					// number is not, since uint.Equals(object) checks the type.
					result = this.Value.Equals(o);
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		public static bool operator ==(uint o, IdBase p)
		{
			bool result;
			if (null == p)
			{
				result = false;
			}
			else
			{
				result = (o == p.Value);
			}
			return result;
		}

		public static bool operator ==(IdBase o, uint p)
		{
			bool result;
			if (null == o)
			{
				result = false;
			}
			else
			{
				result = (p == o.Value);
			}
			return result;
		}

		public static bool operator ==(int o, IdBase p)
		{
			bool result;
			if (null == p)
			{
				result = false;
			}
			else
			{
				// Both sides widen to long, so a negative int never matches: -1 against a Value of
				// 4294967295 compares -1 with 4294967295 and gives false.
				result = (o == (long)((ulong)p.Value));
			}
			return result;
		}

		public static bool operator ==(IdBase o, int p)
		{
			bool result;
			if (null == o)
			{
				result = false;
			}
			else
			{
				result = (p == (long)((ulong)o.Value));
			}
			return result;
		}

		public static bool operator ==(IdBase o, IdBase p)
		{
			bool result;
			if ((object)o != null && (object)p != null)
			{
				result = (o.Value == p.Value);
			}
			else
			{
				// With either side null, equality holds only when both are null.
				result = ((object)o == (object)p);
			}
			return result;
		}

		public static bool operator !=(uint o, IdBase p)
		{
			return !(o == p);
		}

		public static bool operator !=(IdBase o, uint p)
		{
			return !(p == o);
		}

		public static bool operator !=(int o, IdBase p)
		{
			return !(o == p);
		}

		public static bool operator !=(IdBase o, int p)
		{
			return !(p == o);
		}

		public static bool operator !=(IdBase o, IdBase p)
		{
			return !(o == p);
		}
	}
}
