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
		Owned,
		NA,
		Trader,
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
		mz
	}
}
