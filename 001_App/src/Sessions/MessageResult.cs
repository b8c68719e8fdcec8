/*
 * A ResultBase that adds one public free-text Message string.
 */
namespace Sessions
{
	public class MessageResult : Core.ResultBase
	{
		#region fields

		public string Message;

		#endregion
	}
}
