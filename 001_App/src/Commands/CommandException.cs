using System;
using System.Runtime.Serialization;

namespace Commands
{
	/// <summary>
	/// Wraps the failure of a store-synchronizer handler, keeping the original as the inner
	/// exception.
	/// </summary>
	[Serializable]
	public sealed class CommandException : Exception
	{
		public CommandException (string message, Exception inner) : base (message, inner)
		{
		}

		private CommandException (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}
	}
}
