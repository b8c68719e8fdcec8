/*
 * Holds the state of one tree run: the timed record, the holder context, the GroupRecord being
 * visited, and a stack of groups the record may be moved under.
 */
namespace Sessions
{
	public class RuleContext2 :
		global::Core.ITimestamp
	{
		private global::Nodes.TimedRecord state;
		#region Property
		internal global::Nodes.TimedRecord State
		{
			get { return state; }
			set { state = value; }
		}
		#endregion
		private global::Core.Context holder;
		#region Property
		internal global::Core.Context Holder
		{
			get { return holder; }
			set { holder = value; }
		}
		#endregion
		private global::Nodes.GroupRecord current;
		#region Property
		internal global::Nodes.GroupRecord Current
		{
			get { return current; }
			set { current = value; }
		}
		#endregion
		/// <summary>
		/// The current time is read from the State's parent GetTotalBytes on each call.
		/// ScheduleNext treats this value as DateTime ticks.
		/// </summary>
		public long GetTicks() { return ((MessageBase)State).GetParent().GetTotalBytes(); }
		/// <summary>
		/// False when Holder is null; otherwise TypeUtil.Is decides.
		/// </summary>
		internal bool HasHolderOfType<T>() where T : global::Core.Context { return Holder != null && global::App.Core.TypeUtil.Is<T>((object)Holder); }
		/// <summary>
		/// MarkProcessed fills this stack and PopPending empties it. Since Handle creates a new
		/// context for each call, it starts empty on every run.
		/// </summary>
		internal readonly System.Collections.Generic.Stack<global::Nodes.GroupRecord> pending = new System.Collections.Generic.Stack<global::Nodes.GroupRecord>();
	}
}
