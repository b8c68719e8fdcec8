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
		Primary,
		Proceed,
		RepurchaseOffer,
		Rotate,
		Secondary,
		Select,
		Show,
		TakeMeThere,
		TradeClick,
		Use,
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
		tb
	}
}
