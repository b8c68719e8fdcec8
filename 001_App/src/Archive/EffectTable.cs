namespace Archive
{
	/// <summary>
	/// Ownership or offer state of a unit or an offer, read through GetParent(). None is the
	/// default of a unit that has no owner yet.
	/// </summary>
	public enum EffectTable
	{
		None,
		Own,
		NA,
		Expired,
		Delivered,
		Offer,
		Package,
		/// <summary>
		/// A panel's names for my and mw, the two states of an offer that it lists with its
		/// charges (DialogueTileObjectBase gives their offers the speed-up buttons, as the trade
		/// dialogue gives my and mw offers its trade buttons).
		/// </summary>
		WallDecoration = my,
		FloorDecoration = mw,
		mV = 9,
		mv,
		mW,
		mw,
		mX,
		mx,
		mY,
		my,
		mZ,
		mz,
		/// <summary>
		/// The market's and the action menu's name for my, the state ItemProcessor gives a unit
		/// the player can take now: an affordable offer is sold or traded, any other shows its
		/// shortfall.
		/// </summary>
		Owned = my,
		Trader = my
	}
}
