using System.Collections.Generic;
using Nodes;

namespace Game2
{
    /// <summary>
    /// A dialogue container that is handed the offers available to it, a subset of those given
    /// to its IOfferBinder. The two members are the same call under the names its callers use.
    /// </summary>
    public interface IAvailableSlotReceiver
    {
        void a(IEnumerable<Unit> offers);
        void SetOfferItems(IEnumerable<Unit> offers);
    }
}
