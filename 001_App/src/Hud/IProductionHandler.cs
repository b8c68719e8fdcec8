using System.Collections.Generic;
using Nodes;

namespace Hud
{
    /// <summary>
    /// A production dialogue that is handed its upgrade offers.
    /// </summary>
    public interface IProductionHandler
    {
        void a(IEnumerable<Unit> offers);
    }
}
