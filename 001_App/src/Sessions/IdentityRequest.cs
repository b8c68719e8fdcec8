/*
 * Request that carries a required user id serialized as "id". Its path and action come from
 * Messages2, and TrackedRequest stamps its time at construction.
 */
using Behaviors;
using Text2;

namespace Sessions
{
	internal class IdentityRequest : Core.TrackedRequest
	{
		#region fields

		/// <summary>
		/// The user id.
		/// </summary>
		[JsonMember ("id", Required = RequiredMode.Always)]
		public long UserId;

		#endregion

		#region Constructors

		public IdentityRequest () : base (Messages2.TQ (), Messages2.Ob ())
		{
		}

		#endregion
	}
}
