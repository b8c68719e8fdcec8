/*
 * Declares an empty internal class with no state or behavior.
 */
namespace FacebookIntegration
{
	class FacebookReserved
	{
		public FacebookReserved ()
		{
		}
	}
}
