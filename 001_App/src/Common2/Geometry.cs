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
			return (to - from).Magnitude();
		}
	}
}
