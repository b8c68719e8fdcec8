using System.Collections.Generic;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
  public abstract partial class DialogueShopCategoryBase
  {
    /// <summary>
    /// State of one ShowOffers call: the offers of the shown category and the row to scroll to.
    /// </summary>
    private sealed class OfferScrollContext
    {
      public GameObject scrollTo;
      public Dictionary<Nodes.Unit, string> offerItems;

      public bool IsNotInOffers(Nodes.Unit offer)
      {
        return !offerItems.ContainsKey(offer);
      }

      /// <summary>
      /// Springs the scroll view that holds scrollTo so the row is centred.
      /// </summary>
      public void ScrollToTarget()
      {
        UnityUIHelper.SpringPanelTo(scrollTo);
      }
    }

    /// <summary>
    /// Finds the offer sold as paymentProduct: the offer's bonus label equals the product text, as
    /// in FindPaymentProduct.
    /// </summary>
    private sealed class PaymentProductFilter
    {
      public Core.TextEntry paymentProduct;

      public bool MatchesProduct(Nodes.Unit offer)
      {
        return 0 == string.Compare(paymentProduct.Text, offer.GetBonus().Label);
      }
    }

    /// <summary>
    /// Keeps the first tag found for each offer.
    /// </summary>
    private sealed class TagFilter
    {
      public Dictionary<Nodes.Unit, string> tagsByOfferItems;

      public bool IsUntagged(KeyValuePair<Nodes.Unit, string> item)
      {
        return !tagsByOfferItems.ContainsKey(item.Key);
      }
    }
  }
}
