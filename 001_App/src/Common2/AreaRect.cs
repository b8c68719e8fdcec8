using System;

namespace Common2
{
	/// <summary>
	/// A rectangle given by four floats, kept in the order they were passed.
	/// </summary>
	[Serializable]
	public struct AreaRect
	{
		private float x;
		private float y;
		private float width;
		private float height;

		public AreaRect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The four values as a new array, in constructor order.
		/// </summary>
		public static explicit operator float[](AreaRect value)
		{
			return new float[] { value.x, value.y, value.width, value.height };
		}
	}
}
