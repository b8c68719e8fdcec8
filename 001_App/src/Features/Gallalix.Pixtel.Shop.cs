/*
 * Tracks purchases with prices that depend on a region chosen from earlier group messages. A
 * GroupAssigned message of kind lK sets priceRegion to HV or to db, according to Enumerables.a
 * over the group's members with the UsesAlternateRegion filter. A later StatusChanged message with
 * status lK and a non-read-only Cause calls TrackPurchase. TrackPurchase picks a region-specific
 * price and reports it to the MAT and Unity trackers, each only if non-null. It then sends a
 * SelectionMessage carrying a PackageUpdateEvent, but only when the transform check for that key
 * passes. The region is per instance and persists until the next lK group message, so a purchase
 * uses whichever region was set last.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using App.Actions;
using App.Scenery;
using App.Threading;
using Archive;
using Configuration;
using Core;
using Messages;
using Nodes;

namespace Features
{
  internal sealed class PurchaseTracker : ViewMediator<PurchaseTracker>
  {
    private readonly MatTracker matTracker;
    private readonly UnityTracker unityTracker;
    /// <summary>
    /// Each key holds two prices in hundredths. Index 0 is the default and index 1 is used when
    /// priceRegion equals HV. For example, HC yields 199 by default and 249 under HV.
    /// </summary>
    private readonly Dictionary<string, long[]> prices = new Dictionary<string, long[]>()
    {
      {
        Text2.Messages2.HC(),
        new long[2]
        {
          199L,
          249L
        }
      },
      {
        Text2.Messages2.Hc(),
        new long[2]
        {
          799L,
          999L
        }
      },
      {
        Text2.Messages2.HD(),
        new long[2]
        {
          149L,
          199L
        }
      },
      {
        Text2.Messages2.Hd(),
        new long[2]
        {
          299L,
          399L
        }
      },
      {
        Text2.Messages2.HE(),
        new long[2]
        {
          999L,
          1299L
        }
      },
      {
        Text2.Messages2.He(),
        new long[2]
        {
          2499L,
          3249L
        }
      },
      {
        Text2.Messages2.HF(),
        new long[2]
        {
          4999L,
          6500L
        }
      },
      {
        Text2.Messages2.Hf(),
        new long[2]
        {
          7999L,
          9900L
        }
      },
      {
        Text2.Messages2.HG(),
        new long[2]
        {
          99L,
          129L
        }
      },
      {
        Text2.Messages2.Hg(),
        new long[2]
        {
          249L,
          299L
        }
      },
      {
        Text2.Messages2.HH(),
        new long[2]
        {
          999L,
          1299L
        }
      },
      {
        Text2.Messages2.Hh(),
        new long[2]
        {
          2499L,
          3249L
        }
      },
      {
        Text2.Messages2.HI(),
        new long[2]
        {
          4999L,
          6500L
        }
      },
      {
        Text2.Messages2.Hi(),
        new long[2]
        {
          7999L,
          9900L
        }
      },
      {
        Text2.Messages2.HJ(),
        new long[2]
        {
          149L,
          199L
        }
      },
      {
        Text2.Messages2.Hj(),
        new long[2]
        {
          299L,
          399L
        }
      },
      {
        Text2.Messages2.HK(),
        new long[2]
        {
          999L,
          1299L
        }
      },
      {
        Text2.Messages2.Hk(),
        new long[2]
        {
          2499L,
          3249L
        }
      },
      {
        Text2.Messages2.HL(),
        new long[2]
        {
          4999L,
          6500L
        }
      },
      {
        Text2.Messages2.Hl(),
        new long[2]
        {
          7999L,
          9900L
        }
      },
      {
        Text2.Messages2.HM(),
        new long[2]
        {
          149L,
          199L
        }
      },
      {
        Text2.Messages2.Hm(),
        new long[2]
        {
          299L,
          399L
        }
      },
      {
        Text2.Messages2.HN(),
        new long[2]
        {
          999L,
          1299L
        }
      },
      {
        Text2.Messages2.Hn(),
        new long[2]
        {
          2499L,
          3249L
        }
      },
      {
        Text2.Messages2.HO(),
        new long[2]
        {
          4999L,
          6500L
        }
      },
      {
        Text2.Messages2.Ho(),
        new long[2]
        {
          7999L,
          9900L
        }
      },
      {
        Text2.Messages2.HP(),
        new long[2]
        {
          99L,
          129L
        }
      },
      {
        Text2.Messages2.Hp(),
        new long[2]
        {
          249L,
          299L
        }
      },
      {
        Text2.Messages2.HQ(),
        new long[2]
        {
          999L,
          1299L
        }
      },
      {
        Text2.Messages2.Hq(),
        new long[2]
        {
          2499L,
          3249L
        }
      },
      {
        Text2.Messages2.HR(),
        new long[2]
        {
          4999L,
          6500L
        }
      },
      {
        Text2.Messages2.Hr(),
        new long[2]
        {
          7999L,
          9900L
        }
      },
      {
        Text2.Messages2.HS(),
        new long[2]
        {
          149L,
          199L
        }
      },
      {
        Text2.Messages2.Hs(),
        new long[2]
        {
          299L,
          399L
        }
      },
      {
        Text2.Messages2.HT(),
        new long[2]
        {
          999L,
          1299L
        }
      },
      {
        Text2.Messages2.Ht(),
        new long[2]
        {
          2499L,
          3249L
        }
      },
      {
        Text2.Messages2.HU(),
        new long[2]
        {
          4999L,
          6500L
        }
      },
      {
        Text2.Messages2.Hu(),
        new long[2]
        {
          7999L,
          9900L
        }
      }
    };
    /// <summary>
    /// Starts at db, so purchases tracked before any lK GroupAssigned use the index-0 price.
    /// </summary>
    private string priceRegion = Text2.Messages2.db();
    /// <summary>
    /// The delegate is created lazily, once, and shared by every instance, because the field is
    /// static.
    /// </summary>
    private static Func<TextEntry, bool> regionFilter;

    public PurchaseTracker(MatTracker matTracker, UnityTracker unityTracker)
    {
      this.unityTracker = unityTracker;
      this.matTracker = matTracker;
    }

    public override void Activate()
    {
      ((Context<PurchaseTracker>) this).GetContext().Attach(this, new string[1]{EventKey<GroupAssigned>.BCc});
      ((Context<PurchaseTracker>) this).GetContext().Attach(this, new string[1]{EventKey<StatusChanged>.BCc});
    }

    public override void HandleMessage(IMessage message)
    {
      if (message.GetKey() == EventKey<GroupAssigned>.BCc)
      {
        GroupAssigned groupAssigned = message as GroupAssigned;
        // GroupAssigned messages of any other kind leave priceRegion unchanged.
        if (groupAssigned.Kind == PurchaseStatus.lK)
        {
          IEnumerable<TextEntry> members = groupAssigned.Members;
          if (PurchaseTracker.regionFilter == null)
            PurchaseTracker.regionFilter = new Func<TextEntry, bool>(PurchaseTracker.UsesAlternateRegion);
          // If this call returns true, the alternate region HV is chosen; otherwise the region is
          // reset to db, so a later group can switch it back.
          if (Enumerables.a<TextEntry>(members, PurchaseTracker.regionFilter))
          {
            this.priceRegion = Text2.Messages2.HV();
            return;
          }
          this.priceRegion = Text2.Messages2.db();
          return;
        }
      }
      else if (message.GetKey() == EventKey<StatusChanged>.BCc)
      {
        StatusChanged statusChanged = message as StatusChanged;
        // Only lK statuses whose Cause.IsReadOnly is false are reported. The tier is always lI, so
        // TrackPurchase's tier check passes.
        if (statusChanged.Status == PurchaseStatus.lK && !statusChanged.Cause.IsReadOnly)
          this.TrackPurchase(PriceTier.lI, statusChanged.Description, statusChanged.Reason);
      }
    }

    /// <summary>
    /// The tier guard mirrors PriceDisplayHandler; HandleMessage always passes lI. The reference
    /// argument becomes the ObjectId of the selection event.
    /// </summary>
    private void TrackPurchase(PriceTier tier, string productId, string reference)
    {
      if (tier != PriceTier.lI)
        return;
      long[] numArray;
      // An unknown product key logs an error and nothing is delivered, tracked or sent.
      if (!this.prices.TryGetValue(productId, out numArray))
      {
        Log.Error(Text2.Messages2.HW(), Text2.Messages2.Hw(), new object[1]{ (object) productId });
      }
      else
      {
        // Example: with priceRegion equal to HV, HC gives num = 249; otherwise it gives 199.
        long num = Text2.Messages2.HV() == this.priceRegion ? numArray[1] : numArray[0];
        if (this.matTracker != null)
          this.matTracker.Deliver(productId, this.priceRegion, num * 10000L, (string) null, (string) null);
        if (this.unityTracker != null)
          this.unityTracker.TrackItem(string.Format(Text2.Messages2.Hv(), (object) productId), this.priceRegion, (int) num);
        // The selection event is built and sent only when GetTransform().A returns true for the
        // SelectionMessage key.
        if (!((Context<PurchaseTracker>) this).GetTransform().A(EventKey<SelectionMessage>.BCc))
          return;
        PackageUpdateEvent packageEvent = new PackageUpdateEvent();
        packageEvent.Package = productId;
        // Revision always uses the index-0 price, whatever the region. HC gives 1.99 even when 249
        // was tracked above.
        packageEvent.Revision = (float) numArray[0] / 100f;
        packageEvent.ObjectId = reference;
        packageEvent.Current = Text2.Messages2.db();
        packageEvent.Level = ((TrackerBase) this.GetName()).Context().Pages().Store(100U);
        ((Context<PurchaseTracker>) this).GetTransform().A((IRequest) new SelectionMessage()
        {
          Selection = packageEvent
        });
      }
    }

    /// <summary>
    /// The region filter: true when the entry's Language contains the HX string.
    /// </summary>
    private static bool UsesAlternateRegion(TextEntry entry)
    {
      return entry.Language.Contains(Text2.Messages2.HX());
    }
  }
}
