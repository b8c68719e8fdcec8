namespace Messages
{
	using System;
	using System.Collections.Generic;
	using Logging;
	using Nodes;

	/// <summary>
	/// Runs Query against the document session and reports back through Completed.
	/// </summary>
	public sealed class QueryMessage : MessageBase<QueryMessage>
	{
		public Unit Query;

		//the results
		public Action<bool, IList<TimedRecord>> Completed;
	}
}
