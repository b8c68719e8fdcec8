using System;
using System.Collections.Generic;
using Nodes;

namespace Hud
{
    /// <summary>
    /// A tile object dialogue that is handed its possible offers and reports, with the share of
    /// time left, when one of them is triggered.
    /// </summary>
    public interface IOfferUpdateSource
    {
        event Action<Unit, float> TriggerOfferUpdate;

        void SetOffers(ICollection<Unit> offers);
    }
}
