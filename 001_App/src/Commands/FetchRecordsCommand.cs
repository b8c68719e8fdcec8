using System;
using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner for Step new items of type StartIndex, with their linked items. A
	/// positive EndIndex stamps them to expire at that tick. OnComplete receives the new items.
	/// </summary>
	public sealed class FetchRecordsCommand : Logging.MessageBase<FetchRecordsCommand>
	{
		public uint StartIndex;

		public long EndIndex;

		/// <summary>
		/// A request sent without setting this asks for one item.
		/// </summary>
		public long Step = 1L;

		/// <summary>
		/// Publishes the changes as soon as the items exist.
		/// </summary>
		public bool AutoRelease;

		public Action<IList<Handlers.QuantifiedNode>> OnComplete;
	}
}
