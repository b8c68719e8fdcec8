/*
 * Declares the request messages that the command handlers cast incoming messages to. Each is a
 * sealed MessageBase over its own type and carries public fields with no logic.
 */
using AnimationData;

using Handlers;

using Logging;

using Nodes;

namespace Messages
{
	public sealed class LoadRequest : MessageBase<LoadRequest>
	{
		public SecondaryItem payload;
	}

	public sealed class BatchRequest : MessageBase<BatchRequest>
	{
		public OperationKind kind;
		public QuantifiedNode[] nodes;

		/// <summary>
		/// Values 0 through 3 match the cases in BatchRequestHandler's switch. Any other value
		/// selects no operation.
		/// </summary>
		public enum OperationKind : int
		{
			Insert = 0,
			Append = 1,
			Replace = 2,
			Clear = 3,
		}
	}

	/// <summary>
	/// ConnectionHandler passes source, secondaryTarget and primaryTarget to Save in that order,
	/// with the secondary target before the primary one.
	/// </summary>
	public sealed class ConnectRequest : MessageBase<ConnectRequest>
	{
		public Unit source;
		public TimedNode primaryTarget;
		public TimedNode secondaryTarget;
	}

	public sealed class DisconnectRequest : MessageBase<DisconnectRequest>
	{
		public TimedNode node;
	}

	/// <summary>
	/// Has no fields, because RefreshHandler never reads the message.
	/// </summary>
	public sealed class RefreshRequest : MessageBase<RefreshRequest>
	{
	}

	public sealed class AssignRequest : MessageBase<AssignRequest>
	{
		public Block node;
		public object value;
	}

	/// <summary>
	/// PlaceHandler passes source, location, count, step and flags to the session's Load and
	/// dispatches each item that Load returns.
	/// </summary>
	public sealed class PlaceManyRequest : MessageBase<PlaceManyRequest>
	{
		public Unit source;
		public SecondaryItem location;
		public int count;
		public int step;
		public byte flags;
	}

	public sealed class PlaceRequest : MessageBase<PlaceRequest>
	{
		public Unit source;
		public MapItem target;
		public SecondaryItem location;
		public bool persist;
	}

	public sealed class RemoveRequest : MessageBase<RemoveRequest>
	{
		public MapItem node;
	}

	public sealed class MoveRequest : MessageBase<MoveRequest>
	{
		public MapItem node;
		public SecondaryItem location;
		public int x;
		public int y;
		public byte flags;
		public bool persist;
	}

	public sealed class DeleteRequest : MessageBase<DeleteRequest>
	{
		public MapItem node;
	}
}
