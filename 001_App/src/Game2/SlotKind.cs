namespace Game2
{
	/// <summary>
	/// How the player acts on an object or slot: select, tap, enter, place and so on.
	/// </summary>
	public enum SlotKind
	{
		Appearance,
		Enter,
		Exit,
		Menu,
		Move,
		Style,
		/// <summary>
		/// The behaviour rules read the events WorldPresenter raises under other names: a change of
		/// style (its ErrorCode payload) as Select or TL, and a tap on the object (Move, raised by
		/// the map's pick with a ClientConfig payload) as Tap or TK.
		/// </summary>
		Select = Style,
		TL = Style,
		Tap = Move,
		TK = Move,
		/// <summary>
		/// The placement rules (MainSequenceBehaviour) read a change of mode (the AppearanceApplied
		/// that WorldPresenter raises as Appearance) as Place.
		/// </summary>
		Place = Appearance
	}
}
