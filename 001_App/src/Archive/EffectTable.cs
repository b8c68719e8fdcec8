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
		WallDecoration,
		FloorDecoration,
		mV,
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
