namespace Features
{
	/// <summary>
	/// State of the SMS payment dialog. Qq, the default, shows no step.
	/// </summary>
	public enum DialogStep
	{
		Qq,
		QR,
		Qr,
		QS,
		Qs,
		QT,
		Qt
	}
}
