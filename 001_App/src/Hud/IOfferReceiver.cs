using System.Collections.Generic;

namespace Hud
{
    /// <summary>
    /// A container that picks the object it shows out of the objects it is handed.
    /// </summary>
    public interface IOfferReceiver
    {
        void A(IEnumerable<object> items);
    }
}
