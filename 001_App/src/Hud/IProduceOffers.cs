using System.Collections.Generic;
using Nodes;

namespace Hud
{
    /// <summary>
    /// A crafting dialogue that is handed its produce offers.
    /// </summary>
    public interface IProduceOffers
    {
        void a(IEnumerable<Unit> offers);
    }
}
