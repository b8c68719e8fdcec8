namespace Common2
{
	/// <summary>
	/// The picture size a profile request asks for: A() is the width and a() the height. When
	/// both are above zero the loader also downloads the picture at that size.
	/// </summary>
	public sealed class CallbackContext
	{
		private readonly int width;
		private readonly int height;

		public CallbackContext(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int A()
		{
			return width;
		}

		public int a()
		{
			return height;
		}
	}
}
