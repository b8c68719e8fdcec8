using System;

namespace Algorithms
{
	/// <summary>
	/// Argument checks.
	/// </summary>
	public static class Guard
	{
		/// <summary>
		/// Throws ArgumentNullException naming the argument when value is null.
		/// </summary>
		public static void NotNull(object value, string argumentName)
		{
			if (null == value)
			{
				throw new ArgumentNullException(argumentName);
			}
		}
	}
}
