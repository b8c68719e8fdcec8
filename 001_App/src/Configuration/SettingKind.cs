namespace Configuration
{
	/// <summary>
	/// Which prompt a settings change raised through Notifier asks DialogRouter to show.
	/// </summary>
	public enum SettingKind
	{
		Ms,
		MT,
		Mt,
		MU,
		Mu,
		MV,
		Mv
	}
}
