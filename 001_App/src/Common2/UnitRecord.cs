using System;

namespace Common2
{
	/// <summary>
	/// Element of IUnitRecordList and IRecordCollection. The lists store, compare and copy it; no member of it is read.
	/// </summary>
	[Serializable]
	public struct UnitRecord
	{
	}
}
