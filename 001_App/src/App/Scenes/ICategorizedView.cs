using System.Collections.Generic;
using Handlers;
using Models;
using Nodes;

namespace App.Scenes
{
    /// <summary>
    /// A panel that shows the offers of one category, with the other categories as tabs.
    /// </summary>
    public interface ICategorizedView
    {
        void Initialize(LinkedNode o, ICollection<LinkedNode> p, ICollection<Unit> q, ICollection<Component2> r = null);
    }
}
