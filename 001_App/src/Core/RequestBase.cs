using System;
using Behaviors;

namespace Core
{
	/// <summary>
	/// Copies action and timestamp from its request, so a payload serializes the same "action" and
	/// "ts" as the request it goes with.
	/// </summary>
	internal abstract class RequestBase
	{
		#region Fields

		/// <summary>
		/// The action.
		/// </summary>
		[JsonMember ("action")]
		public readonly string Action;

		/// <summary>
		/// The timestamp.
		/// </summary>
		[JsonMember ("ts")]
		public readonly long Timestamp;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Core.RequestBase"/> class.
		/// </summary>
		/// <param name="request">Request.</param>
		public RequestBase (TrackedRequest request)
		{
			this.Action = request.Action;
			this.Timestamp = request.Timestamp;
		}

		#endregion
	}
}
