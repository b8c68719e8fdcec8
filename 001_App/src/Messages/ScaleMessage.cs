namespace Messages
{
	using System;
	using Logging;

	public sealed class ScaleMessage : MessageBase<ScaleMessage>
	{
		/// <summary>
		/// Null by default; StartPolling receives the nullable value as it is.
		/// </summary>
		public Single? Scale = null;
	}
}
