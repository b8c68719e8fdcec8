using System.Collections.Generic;

using Behaviors;

namespace Sessions
{
	internal class DataRequest : Core.RequestBase
	{
		#region fields

		/// <summary>
		/// The id.
		/// </summary>
		[JsonMember ("id")]
		public long? Id;

		/// <summary>
		/// The data.
		/// </summary>
		[JsonMember ("data")]
		public readonly Dictionary<string,object> Data = new Dictionary<string, object> ();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Sessions.DataRequest"/> class.
		/// </summary>
		/// <param name="request">Request.</param>
		public DataRequest (LookupRequest request) : base (request)
		{
			// Copied once when built, so later changes to the lookup's id are not seen. Data
			// starts empty and callers fill it.
			this.Id = request.Id;
		}

		#endregion
	}
}
