/*
 * Pairs an integer index with any value, serialized under the JSON names "i" and "v"; outside
 * construction, both properties can only be set privately.
 */
namespace Archive
{
	using Behaviors;
	public sealed class
	MetadataTag
	{
		private int index;
		private object value;
		[
		JsonMember(
PropertyName = "i",
				Required =
					RequiredMode.cO)
]
public int Index
{
	get
	{
		return index;
	}
	private set
	{
		index = value;
	}
}
[
JsonMember(
	PropertyName = "v",
				Required =
					RequiredMode.cO)]
public object Value
{
	get
	{
		return this.value;
	}
	private set
	{
		this.value = value;
	}
}

		private MetadataTag()
		{
		}
		
		internal MetadataTag(
			int
		index, 
			object
		value)
		{
			Index = index;
			Value = value;
		}
	}
}
