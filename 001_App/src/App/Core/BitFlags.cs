namespace App.Core
{
	/// <summary>
	/// Bit-mask helpers on int flags.
	/// </summary>
	public static class BitFlags
	{
		/// <summary>
		/// True when flags has any of the bits set. Bits 0 always gives false.
		/// </summary>
		public static bool A(int flags, int bits)
		{
			return 0 != (flags & bits);
		}

		/// <summary>
		/// Sets the bits in flags.
		/// </summary>
		public static void A(ref int flags, int bits)
		{
			flags |= bits;
		}

		/// <summary>
		/// Clears the bits in flags.
		/// </summary>
		public static void a(ref int flags, int bits)
		{
			flags &= ~bits;
		}
	}
}
