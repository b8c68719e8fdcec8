/*
 * Holds a Placement host and a Context handler for a behaviour queue. Its timestamp is the total
 * byte count of the host's parent, reached by casting the host to MessageBase.
 */
using Core;
using Nodes;

namespace Sessions
{
	/// <summary>
	/// State passed through a behaviour's rule queue.
	/// </summary>
	public class CommandState : ITimestamp
	{
		private Placement host;
		private Context handler;

		internal Placement GetHost()
		{
			return host;
		}

		internal void SetHost(Placement value)
		{
			host = value;
		}

		internal Context GetHandler()
		{
			return handler;
		}

		internal void SetHandler(Context value)
		{
			handler = value;
		}

		public long GetTicks()
		{
			return ((MessageBase)GetHost()).GetParent().GetTotalBytes();
		}
	}
}
