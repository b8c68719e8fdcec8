/*
 * Link that ties a timed record to the group record it matched and, optionally, to a unit node;
 * the setters are private, so the constructor fixes all three.
 */
namespace Game2
{
public sealed class LevelLink
{
	private Nodes.TimedRecord meta;
	private Nodes.GroupRecord origin;
	private Nodes.Unit linkedNode;

	public Nodes.TimedRecord GetMeta()
	{
		return meta;
	}

	private void SetMeta(Nodes.TimedRecord value)
	{
		meta = value;
	}

	public Nodes.GroupRecord GetOrigin()
	{
		return origin;
	}

	private void SetOrigin(Nodes.GroupRecord value)
	{
		origin = value;
	}

	public Nodes.Unit GetNode()
	{
		return linkedNode;
	}

	private void SetNode(Nodes.Unit value)
	{
		linkedNode = value;
	}
	
	public LevelLink(Nodes.TimedRecord target, Nodes.GroupRecord matched, Nodes.Unit node = null)
	{
		SetMeta(target); SetOrigin(matched); SetNode(node);
	}
	
	/// <summary>
	/// True only when a non-null node was passed at construction.
	/// </summary>
	public bool HasNode()
	{
		return null != GetNode();
	}
}
}
