/*
 * Collects exceptions from an archive operation and keeps the highest severity seen, which can
 * only rise: None is 0, Warning 127 and Error 255.
 */
using System;
using System.Collections.Generic;

namespace Archive
{
	public sealed class OperationResult
	{
		public enum SeverityLevel
		{
			None,
			Warning = 127,
			Error = 255
		}

		readonly Stack<Exception> exceptions = new Stack<Exception>();
		public SeverityLevel GetSeverity (){ return severity; }
		SeverityLevel severity;

		public Stack<Exception> GetExceptions()
		{
			Stack<Exception> _capacity;

			lock (exceptions)
			{
				// In the copy, the oldest exception is on top, because building a stack from a
				// stack reverses its order.
				_capacity = new Stack<Exception>(exceptions);
			}

			return _capacity;
		}

		internal void RaiseSeverity(SeverityLevel level)
		{
			if (severity < level)
				severity = level;
		}

		internal void AddException(Exception exception, SeverityLevel level = SeverityLevel.Warning)
		{
			lock(exceptions) { exceptions.Push(exception); }

			if (severity < level)
				severity = level;
		}
	}
}
