namespace Game2
{
	/// <summary>
	/// What a button press asks for.
	/// </summary>
	public enum ButtonAction
	{
		None,
		Back,
		Buy,
		Cancel,
		Click,
		Close,
		Command,
		Confirm,
		Ignore,
		Info,
		Inspect,
		Launch,
		Navigate,
		OnClickSpeedUp,
		Proceed,
		RepurchaseOffer,
		Rotate,
		Secondary,
		Select,
		Show,
		TakeMeThere,
		TradeClick,
		Validate,
		Tt,
		TU,
		Tu,
		TV,
		Tv,
		TW,
		Tw,
		Tx,
		TY,
		TZ,
		Tz,
		tA,
		ta,
		tB,
		tb,
		/// <summary>
		/// The action dispatcher's name for Tz, the part a tap on a decoration sends (DefaultNodeSet's
		/// SendGameEventAction): it requests the object's actions and opens its trade menu.
		/// </summary>
		Use = Tz,
		/// <summary>
		/// The placement HUD's name for Tz, the part its Tz button sends (PlayfieldController,
		/// ToggleHandler.GetTransform): the action dispatcher, which alone takes a part, opens the
		/// held object's trade menu for it.
		/// </summary>
		Primary = Tz
	}
}
