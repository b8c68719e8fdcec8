using System;

namespace Core
{
	/// <summary>
	/// Object receive args.
	/// </summary>
	public class DataReceivedEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The success flag.
		/// </summary>
		public bool Success;

		/// <summary>
		/// The result.
		/// </summary>
		public object Result;

		/// <summary>
		/// The buffer.
		/// </summary>
		public byte[] Buffer;

		#endregion
	}
}
