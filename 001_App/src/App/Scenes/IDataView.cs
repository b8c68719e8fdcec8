using System.Collections.Generic;
using Handlers;

namespace App.Scenes
{
    /// <summary>
    /// A panel that lists the given categories.
    /// </summary>
    public interface IDataView
    {
        void SetData(IEnumerable<LinkedNode> o);
    }
}
