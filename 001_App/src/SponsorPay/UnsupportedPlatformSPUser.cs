/*
 * SPUser for unsupported platforms. Each call prints a warning, and reads return text built around
 * the requested key instead of stored data.
 */
namespace SponsorPay
{
	public class UnsupportedPlatformSPUser : SPUser
	{
		#region implemented abstract members of SPUser
		protected override void NativePut(string json)
		{
			SPUtils.printWarningMessage();
		}

		protected override string GetJsonMessage(string key)
		{
			SPUtils.printWarningMessage();
			return Text2.Messages2.aAE()+key+Text2.Messages2.cr();
		}
		#endregion

	}
}
