using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner to act on the effect entries for Item, scaled by Ratio. Validate keeps
	/// only entries whose types resolve and links the spawns to Item. Overwrite leaves out the
	/// reference links to Item.
	/// </summary>
	public sealed class AddItemsCommand : Logging.MessageBase<AddItemsCommand>
	{
		public ICollection<Handlers.MappedEntry> Entries;

		public float Ratio;

		public Handlers.QuantifiedNode Item;

		/// <summary>
		/// Publishes the changes as soon as the entries are applied.
		/// </summary>
		public bool AutoRelease;

		public bool Validate;

		public bool Overwrite;
	}
}
