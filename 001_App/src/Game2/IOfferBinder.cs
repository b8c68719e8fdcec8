using System.Collections.Generic;
using Nodes;

namespace Game2
{
    /// <summary>
    /// A dialogue container that is handed the offers to show. The three members are the same
    /// call under the names its callers use.
    /// </summary>
    public interface IOfferBinder
    {
        void A(IEnumerable<Unit> offers);
        void Show(IEnumerable<Unit> offers);
        void SetOffers(IEnumerable<Unit> offers);
    }
}
