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
		Place,
		Select,
		Style,
		Tap,
		TK,
		TL
	}
}
