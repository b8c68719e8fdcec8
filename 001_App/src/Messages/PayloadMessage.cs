namespace Messages
{
	using App.Scenery;
	using Logging;

	/// <summary>
	/// Payload is forwarded to the account session's SendLink.
	/// </summary>
	public sealed class PayloadMessage : MessageBase<PayloadMessage>
	{
		public AdvertisingEvent Payload;
	}
}
