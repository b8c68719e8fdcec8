/*
 * Reports completed purchases to a price display and to a Unity tracker. On activation it
 * subscribes to StatusChanged messages. Each one with status lK and a Cause that is not read-only
 * is passed to ReportPurchase under tier lI, with the message's Description as the product key.
 * ReportPurchase reads a price from one table and a display id from a second table. Both tables
 * use the same 38 keys. It then sends the price to whichever of the two injected sinks is
 * non-null.
 */
using System.Collections.Generic;
using App.Actions;
using App.Threading;
using Archive;
using FacebookIntegration;
using Nodes;

namespace Features
{
  internal sealed class PriceDisplayHandler : ViewMediator<PriceDisplayHandler>
  {
    /// <summary>
    /// Optional sink; when null, only the Unity tracker is reported to.
    /// </summary>
    private readonly IPriceDisplay priceDisplay;
    private readonly UnityTracker unityTracker;
    /// <summary>
    /// Prices are stored as whole hundredths and divided by 100 before display, so 799 shows as
    /// 7.99. The initializer calls Add for each entry, so two keys returning the same string would
    /// throw while the handler is being constructed.
    /// </summary>
    private readonly Dictionary<string, long> prices = new Dictionary<string, long>()
    {
      {
        Text2.Messages2.HC(),
        799L
      },
      {
        Text2.Messages2.Hc(),
        999L
      },
      {
        Text2.Messages2.HD(),
        399L
      },
      {
        Text2.Messages2.Hd(),
        799L
      },
      {
        Text2.Messages2.HE(),
        2499L
      },
      {
        Text2.Messages2.He(),
        3999L
      },
      {
        Text2.Messages2.HF(),
        5999L
      },
      {
        Text2.Messages2.Hf(),
        7499L
      },
      {
        Text2.Messages2.HG(),
        399L
      },
      {
        Text2.Messages2.Hg(),
        799L
      },
      {
        Text2.Messages2.HH(),
        2499L
      },
      {
        Text2.Messages2.Hh(),
        4499L
      },
      {
        Text2.Messages2.HI(),
        6999L
      },
      {
        Text2.Messages2.Hi(),
        8999L
      },
      {
        Text2.Messages2.HJ(),
        699L
      },
      {
        Text2.Messages2.Hj(),
        1599L
      },
      {
        Text2.Messages2.HK(),
        3499L
      },
      {
        Text2.Messages2.Hk(),
        5999L
      },
      {
        Text2.Messages2.HL(),
        7999L
      },
      {
        Text2.Messages2.Hl(),
        9999L
      },
      {
        Text2.Messages2.HM(),
        399L
      },
      {
        Text2.Messages2.Hm(),
        799L
      },
      {
        Text2.Messages2.HN(),
        2499L
      },
      {
        Text2.Messages2.Hn(),
        3999L
      },
      {
        Text2.Messages2.HO(),
        5999L
      },
      {
        Text2.Messages2.Ho(),
        7499L
      },
      {
        Text2.Messages2.HP(),
        399L
      },
      {
        Text2.Messages2.Hp(),
        799L
      },
      {
        Text2.Messages2.HQ(),
        2499L
      },
      {
        Text2.Messages2.Hq(),
        4499L
      },
      {
        Text2.Messages2.HR(),
        6999L
      },
      {
        Text2.Messages2.Hr(),
        8999L
      },
      {
        Text2.Messages2.HS(),
        699L
      },
      {
        Text2.Messages2.Hs(),
        1599L
      },
      {
        Text2.Messages2.HT(),
        3499L
      },
      {
        Text2.Messages2.Ht(),
        5999L
      },
      {
        Text2.Messages2.HU(),
        7999L
      },
      {
        Text2.Messages2.Hu(),
        9999L
      }
    };
    /// <summary>
    /// Maps the same product keys as prices to the id handed to the price display. A key present in
    /// prices but absent here is still tracked, but is not displayed.
    /// </summary>
    private readonly Dictionary<string, string> productIds = new Dictionary<string, string>()
    {
      {
        Text2.Messages2.HC(),
        Text2.Messages2.Hx()
      },
      {
        Text2.Messages2.Hc(),
        Text2.Messages2.HY()
      },
      {
        Text2.Messages2.HD(),
        Text2.Messages2.Hy()
      },
      {
        Text2.Messages2.Hd(),
        Text2.Messages2.HZ()
      },
      {
        Text2.Messages2.HE(),
        Text2.Messages2.Hz()
      },
      {
        Text2.Messages2.He(),
        Text2.Messages2.hA()
      },
      {
        Text2.Messages2.HF(),
        Text2.Messages2.ha()
      },
      {
        Text2.Messages2.Hf(),
        Text2.Messages2.hB()
      },
      {
        Text2.Messages2.HG(),
        Text2.Messages2.hb()
      },
      {
        Text2.Messages2.Hg(),
        Text2.Messages2.hC()
      },
      {
        Text2.Messages2.HH(),
        Text2.Messages2.hc()
      },
      {
        Text2.Messages2.Hh(),
        Text2.Messages2.hD()
      },
      {
        Text2.Messages2.HI(),
        Text2.Messages2.hd()
      },
      {
        Text2.Messages2.Hi(),
        Text2.Messages2.hE()
      },
      {
        Text2.Messages2.HJ(),
        Text2.Messages2.he()
      },
      {
        Text2.Messages2.Hj(),
        Text2.Messages2.hF()
      },
      {
        Text2.Messages2.HK(),
        Text2.Messages2.hf()
      },
      {
        Text2.Messages2.Hk(),
        Text2.Messages2.hG()
      },
      {
        Text2.Messages2.HL(),
        Text2.Messages2.hg()
      },
      {
        Text2.Messages2.Hl(),
        Text2.Messages2.hH()
      },
      {
        Text2.Messages2.HM(),
        Text2.Messages2.hh()
      },
      {
        Text2.Messages2.Hm(),
        Text2.Messages2.hI()
      },
      {
        Text2.Messages2.HN(),
        Text2.Messages2.hi()
      },
      {
        Text2.Messages2.Hn(),
        Text2.Messages2.hJ()
      },
      {
        Text2.Messages2.HO(),
        Text2.Messages2.hj()
      },
      {
        Text2.Messages2.Ho(),
        Text2.Messages2.hK()
      },
      {
        Text2.Messages2.HP(),
        Text2.Messages2.hk()
      },
      {
        Text2.Messages2.Hp(),
        Text2.Messages2.hL()
      },
      {
        Text2.Messages2.HQ(),
        Text2.Messages2.hl()
      },
      {
        Text2.Messages2.Hq(),
        Text2.Messages2.hM()
      },
      {
        Text2.Messages2.HR(),
        Text2.Messages2.hm()
      },
      {
        Text2.Messages2.Hr(),
        Text2.Messages2.hN()
      },
      {
        Text2.Messages2.HS(),
        Text2.Messages2.hn()
      },
      {
        Text2.Messages2.Hs(),
        Text2.Messages2.hO()
      },
      {
        Text2.Messages2.HT(),
        Text2.Messages2.ho()
      },
      {
        Text2.Messages2.Ht(),
        Text2.Messages2.hP()
      },
      {
        Text2.Messages2.HU(),
        Text2.Messages2.hp()
      },
      {
        Text2.Messages2.Hu(),
        Text2.Messages2.hQ()
      }
    };

    public PriceDisplayHandler(IPriceDisplay priceDisplay, UnityTracker unityTracker)
    {
      this.priceDisplay = priceDisplay;
      this.unityTracker = unityTracker;
    }

    public override void Activate()
    {
      ((Context<PriceDisplayHandler>) this).GetContext().Attach(this, new string[1]{EventKey<StatusChanged>.BCc});
    }

    public override void HandleMessage(IMessage message)
    {
      // Only StatusChanged is attached in Activate, so any other key is ignored here.
      if (message.GetKey() != EventKey<StatusChanged>.BCc)
        return;
      StatusChanged statusChanged = message as StatusChanged;
      // Uses the same filter as PurchaseTracker: lK status with Cause.IsReadOnly false.
      if (statusChanged.Status != PurchaseStatus.lK || statusChanged.Cause.IsReadOnly)
        return;
      // The tier is always lI here, so the tier check at the top of ReportPurchase always passes
      // on this path.
      this.ReportPurchase(PriceTier.lI, statusChanged.Description);
    }

    /// <summary>
    /// Converts a product key into a display call and a tracking call. It returns early for any
    /// tier other than lI.
    /// </summary>
    private void ReportPurchase(PriceTier tier, string productId)
    {
      if (tier != PriceTier.lI)
        return;
      long num1;
      // An unknown product key logs an error with the key and reports nothing to either sink.
      if (!this.prices.TryGetValue(productId, out num1))
      {
        Log.Error(Text2.Messages2.HW(), Text2.Messages2.Hw(), new object[1]
        {
          (object) productId
        });
      }
      else
      {
        long num2 = num1;
        // Example: the key HC holds 799, so num3 is 7.99 for the display, while num2 stays 799 for
        // the tracker.
        double num3 = (double) num2 / 100.0;
        // When there is no display, the display step is skipped, but tracking below still runs.
        if (this.priceDisplay != null)
        {
          string displayId;
          // A missing display id only logs; execution falls through to the Unity tracking step.
          if (this.productIds.TryGetValue(productId, out displayId))
          {
            this.priceDisplay.A(tier, displayId, num3);
          }
          else
          {
            Log.Error(Text2.Messages2.HW(), Text2.Messages2.hq(), new object[1]
            {
              (object) productId
            });
          }
        }
        if (this.unityTracker == null)
          return;
        // The item name is the Hv format with the product key inserted. The region argument is
        // always db, and the raw hundredths value is cast to int, so 999 is sent as 999.
        this.unityTracker.TrackItem(string.Format(Text2.Messages2.Hv(), (object) productId), Text2.Messages2.db(), (int) num2);
      }
    }
  }
}
