namespace Archive
{
	/// <summary>
	/// Format of the entries inside a save. Binary is protobuf and the default of a record; any
	/// other value is read and written as JSON.
	/// </summary>
	public enum SerializationFormat
	{
		Binary,
		lx
	}
}
