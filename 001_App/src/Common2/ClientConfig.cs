using System;

namespace Common2
{
	/// <summary>
	/// A point or size in world space: three floats X, Y and Z. A() reads X, a() reads Y and B()
	/// reads Z. UnityConversionHelper converts it to and from UnityEngine.Vector3.
	/// </summary>
	[Serializable]
	public struct ClientConfig
	{
		/// <summary>
		/// (0, 0, 0).
		/// </summary>
		public static readonly ClientConfig Zero = new ClientConfig(0f, 0f, 0f);

		/// <summary>
		/// (1, 1, 1), the size of one tile.
		/// </summary>
		public static readonly ClientConfig FR = new ClientConfig(1f, 1f, 1f);

		private float x;
		private float y;
		private float z;

		public ClientConfig(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float X
		{
			get { return x; }
			set { x = value; }
		}

		public float Y
		{
			get { return y; }
			set { y = value; }
		}

		public float Z
		{
			get { return z; }
			set { z = value; }
		}

		/// <summary>
		/// X.
		/// </summary>
		public float A()
		{
			return x;
		}

		public void A(float value)
		{
			x = value;
		}

		/// <summary>
		/// Y.
		/// </summary>
		public float a()
		{
			return y;
		}

		public void a(float value)
		{
			y = value;
		}

		/// <summary>
		/// Z.
		/// </summary>
		public float B()
		{
			return z;
		}

		public void B(float value)
		{
			z = value;
		}

		/// <summary>
		/// Length of the vector.
		/// </summary>
		public float Magnitude()
		{
			return (float)Math.Sqrt(x * x + y * y + z * z);
		}

		/// <summary>
		/// Component-wise sum.
		/// </summary>
		public static ClientConfig Add(ClientConfig left, ClientConfig right)
		{
			return new ClientConfig(left.x + right.x, left.y + right.y, left.z + right.z);
		}

		public static ClientConfig operator +(ClientConfig left, ClientConfig right)
		{
			return Add(left, right);
		}

		public static ClientConfig operator -(ClientConfig left, ClientConfig right)
		{
			return new ClientConfig(left.x - right.x, left.y - right.y, left.z - right.z);
		}

		public static ClientConfig operator *(ClientConfig value, float factor)
		{
			return new ClientConfig(value.x * factor, value.y * factor, value.z * factor);
		}
	}
}
