namespace Sessions
{
	using Core;
	using Nodes;

	/// <summary>
	/// Carries a GroupRecord as a request Context; the node is set only at construction.
	/// </summary>
	public sealed class NodeWrapper : Context
	{
		private GroupRecord node;

		internal NodeWrapper(GroupRecord revision)
		{
			this.Node = revision;
		}

		public GroupRecord Node
		{
			get { return node; }
			private set { node = value; }
		}
	}
}
