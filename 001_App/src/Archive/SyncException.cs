/*
 * Defines four exception types whose messages come from Text2.Messages2 texts. The entry-based
 * ones format the given SyncEntry through its ToString, the limit one formats the integer, and the
 * aborted one uses the text as is.
 */
namespace Archive
{
	using System;

	public	sealed
		class
		SyncEntryException
		:
		Exception
	{
		public
			SyncEntryException(
				SyncEntry
					block)
			:
			base(
				string.
				Format(
					Text2.Messages2 .
					Fh(),
					block))
		{
		}
	}
	public	sealed
	class
	SyncConflictException
	:
	Exception
	{
	public
		SyncConflictException(
			SyncEntry
				block)
		:
		base(
			string
			.Format(
				Text2.Messages2
				.FI(),
				block))
		{
		}
	}
	public
		sealed
		class
		SyncAbortedException
		:
		Exception
	{
		public
			SyncAbortedException()
			:
			base(
				Text2.Messages2 .
				Fi())
		{
		}
	}
	public	sealed
	class
	SyncLimitException
	:
	Exception
	{
	public
		SyncLimitException(int
			action)
	:
	base(
		string
		.Format(
			Text2.Messages2
			.FJ(),
			action))
	{
	}
}
}
