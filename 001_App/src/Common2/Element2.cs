using System;

namespace Common2
{
	/// <summary>
	/// Element of ElementList2 and IRecordList. The lists store, compare and copy it; no member of it is read.
	/// </summary>
	[Serializable]
	public struct Element2
	{
	}
}
