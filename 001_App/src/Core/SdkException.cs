using System;
using System.Runtime.Serialization;

namespace Core
{
	/// <summary>
	/// Sealed, so the private serialization constructor is enough for the runtime to rebuild it
	/// when deserializing.
	/// </summary>
	public sealed class SdkException : Exception
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Core.SdkException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public SdkException (string message)
			: base (message)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Core.SdkException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">Ex.</param>
		public SdkException (string message, Exception innerException)
			: base (message, innerException)
		{

		}


		/// <summary>
		/// Initializes a new instance of the <see cref="Core.SdkException"/> class.
		/// </summary>
		/// <param name="info">S info.</param>
		/// <param name="context">S context.</param>
		private SdkException (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{

		}

		#endregion
	}
}
