/*
 * Identifier built from a uint or a ShortcutKey's numeric value; the extra operator compares a
 * ShortcutKey with Value, and a null key never matches.
 */
namespace Sessions
{
	using Core;

	public sealed class CacheKey : IdBase
	{
		public CacheKey(ShortcutKey o) : base((uint)o)
		{
		}

		public CacheKey(uint o) : base(o)
		{
		}

		public static bool operator ==(ShortcutKey o, CacheKey p)
		{
			bool result;
			if (null == p)
			{
				result = false;
			}
			else
			{
				result = ((uint)o == p.Value);
			}
			return result;
		}

		public static bool operator !=(ShortcutKey o, CacheKey p)
		{
			return !(o == p);
		}
	}
}
