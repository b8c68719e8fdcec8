using System;
using Behaviors;

namespace Core
{
	internal abstract class TrackedRequest
	{
		#region Default Messages

		/// <summary>
		/// The path.
		/// </summary>
		public readonly string Path;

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
		/// Initializes a new instance of the <see cref="TrackedRequest"/> class.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="action">Action.</param>
		public TrackedRequest (string path, string action)
		{
			this.Action = action;
			this.Path = path;
			// Stamped when the request is built, not when it is sent.
			this.Timestamp = UnixTime.NowMilliseconds ();
		}

		#endregion

		#region Methods

		public virtual string GetPath ()
		{
			// Always adds a trailing slash: a path "abc" becomes "abc/".
			return this.Path + '/';
		}

		#endregion
	}
}
