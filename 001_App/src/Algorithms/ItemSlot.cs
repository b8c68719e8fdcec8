namespace Algorithms
{
	/// <summary>
	/// Holds a single item.
	/// </summary>
	public class ItemSlot
	{
		private global::Common2.CE item;

		/// <summary>
		/// Returns null until SetItem has been called.
		/// </summary>
		public global::Common2.CE GetItem()
		{
			return item;
		}

		public void SetItem(global::Common2.CE value)
		{
			item = value;
		}
	}
}
