using System.Collections.Generic;
using Nodes;

namespace Hud
{
    /// <summary>
    /// A crafting dialogue that is handed its upgrade offers.
    /// </summary>
    public interface IUpgradeOffers
    {
        void B(IEnumerable<Unit> offers);
    }
}
