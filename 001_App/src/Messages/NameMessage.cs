namespace Messages
{
	using System;
	using Logging;

	/// <summary>
	/// Text is submitted as the verification code.
	/// </summary>
	public sealed class NameMessage : MessageBase<NameMessage>
	{
		public String Text;
	}
}
