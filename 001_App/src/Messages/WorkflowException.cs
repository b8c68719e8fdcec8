namespace Messages
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public sealed class WorkflowException : Exception
	{
		public WorkflowException(String message) : base(message) {}

		public WorkflowException(String message, Exception innerExn) : base(message, innerExn) {}

		/// <summary>
		/// Deserialization constructor that a [Serializable] exception needs in order to
		/// round-trip.
		/// </summary>
		private WorkflowException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
