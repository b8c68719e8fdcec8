using System;

namespace Common2
{
	/// <summary>
	/// Point helpers.
	/// </summary>
	public static class Geometry
	{
		/// <summary>
		/// Straight-line distance between two points.
		/// </summary>
		public static float A(ClientConfig from, ClientConfig to)
		{
			float dx = to.A() - from.A();
			float dy = to.a() - from.a();
			float dz = to.B() - from.B();
			return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}
	}
}
