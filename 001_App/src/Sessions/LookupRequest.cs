/*
 * Request that takes its action from the caller, uses a fixed Messages2 path, and has an optional
 * id serialized as "id".
 */
using Behaviors;
using Text2;

namespace Sessions
{
	internal class LookupRequest : Core.TrackedRequest
	{
		#region fields

		/// <summary>
		/// The id.
		/// </summary>
		[JsonMember ("id")]
		public long? Id;

		#endregion

		#region Constructors

		public LookupRequest (string action) : base (Messages2.Tq (), action)
		{
		}

		#endregion
	}
}
