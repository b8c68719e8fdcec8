/*
 * Converts points between two coordinate forms for a viewport of a given width and height, 2 by 1
 * by default. Transform scales its result by 1/height and InverseTransform scales its result by
 * height, each with its own formula.
 */
namespace App.Threading
{
	public class ViewportTransform : Commands.IVectorTransform
	{
		/// <summary>
		/// Set only by the constructors, from the height given there; SetHeight leaves it
		/// unchanged.
		/// </summary>
		private float inverseHeight;
		private float width;
		private float height;

		public float GetWidth()
		{
			return width;
		}

		public void SetWidth(float value)
		{
			width = value;
		}

		public float GetHeight()
		{
			return height;
		}

		public void SetHeight(float value)
		{
			height = value;
		}

		public ViewportTransform()
		{
			this.SetWidth(2f);
			this.SetHeight(1f);
			inverseHeight = 1f / this.GetHeight();
		}

		public ViewportTransform(float width, float height)
		{
			this.SetWidth(width);
			this.SetHeight(height);
			inverseHeight = 1f / this.GetHeight();
		}

		/// <summary>
		/// Example with width 2 and height 1: a point whose A(), a() and B() are 4, 1 and 3 gives x
		/// = (4 - 2) * 0.5 = 1, y = 3 and z = 4 - 1 = 3.
		/// </summary>
		public Common2.ClientConfig Transform(Common2.ClientConfig point)
		{
			float x = (point.A() - point.a() * this.GetWidth()) * 0.5f;
			float y = point.B();
			float z = point.A() - x;
			return new Common2.ClientConfig(x * inverseHeight, y * inverseHeight, z * inverseHeight);
		}

		public Common2.ClientConfig InverseTransform(Common2.ClientConfig point)
		{
			float x = point.A() + point.B();
			float y = (point.B() - point.A()) / this.GetWidth() + point.a();
			float z = point.a();
			return new Common2.ClientConfig(x * this.GetHeight(), y * this.GetHeight(), z * this.GetHeight());
		}
	}
}
