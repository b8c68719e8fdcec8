/*
 * Defines a serializable exception for planning errors, with constructors for a message alone and
 * for a message with an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Commands
{
	/// <summary>
	/// The private constructor that takes SerializationInfo and StreamingContext lets runtime
	/// deserialization rebuild the exception.
	/// </summary>
	[Serializable]
	public sealed class PlanningException : Exception
	{
		#region Constructors
		/// <summary> Constructor. </summary>
		public PlanningException (string message) : base (message)
		{
		}
		
		/// <summary> Constructor. </summary>
		public PlanningException (string message, Exception inner) : base (message, inner)
		{
		}
		
		/// <summary> Special Constructor </summary>
		private PlanningException (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}
		#endregion
	}
}
