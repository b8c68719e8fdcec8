using System;

namespace Common2
{
	/// <summary>
	/// Element of IPairListView. The lists store, compare and copy it; no member of it is read.
	/// </summary>
	[Serializable]
	public struct Element
	{
	}
}
