using System;

namespace App.Core
{
    /// <summary>
    /// Element of ItemList and IUnitList. The lists store, compare and copy it; no member of it
    /// is read.
    /// </summary>
    [Serializable]
    public struct ListItem2
    {
    }
}
