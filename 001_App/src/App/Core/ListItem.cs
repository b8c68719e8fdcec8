using System;

namespace App.Core
{
    /// <summary>
    /// Element of ObjectList and IStringList. The lists store, compare and copy it; no member of
    /// it is read.
    /// </summary>
    [Serializable]
    public struct ListItem
    {
    }
}
