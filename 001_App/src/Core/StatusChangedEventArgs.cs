using System;

namespace Core
{
	/// <summary>
	/// Object send args
	/// </summary>
	public class StatusChangedEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The connected flag.
		/// </summary>
		public bool IsConnected;

		/// <summary>
		/// The state.
		/// </summary>
		public object State;

		#endregion
	}
}
