using System.Collections.Generic;
using App.Actions;
using Archive;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Purchases through the game's store classes, which have no store to buy from
    /// here: each ends in the store class's failure path and grants nothing.</summary>
    public class StoreTests
    {
        [Fact]
        public void AGooglePlayPurchaseFailsAndGrantsNothing()
        {
            // The store GameLoaderBrick makes when config.Google.Store is enabled.
            GoogleBillingProvider store = new GoogleBillingProvider(null);
            List<bool> setup = new List<bool>();
            List<PurchaseStatus> progress = new List<PurchaseStatus>();
            int granted = 0;
            store.Progress += (status, options) => progress.Add(status);

            store.Load(supported => setup.Add(supported), (productId, tier) => { granted++; return true; });
            Engine.RunFrame();
            store.Find("gems_100", 1, "payload");
            Engine.RunFrame();
            store.Dispose();

            Assert.Equal(new[] { false }, setup);
            Assert.Equal(new[] { PurchaseStatus.Error }, progress);
            Assert.Equal(0, granted);
        }

        [Fact]
        public void AnAppStorePurchaseFailsAndGrantsNothing()
        {
            AppleStore store = new AppleStore();
            List<bool> setup = new List<bool>();
            List<PurchaseStatus> progress = new List<PurchaseStatus>();
            int granted = 0;
            store.Progress += (status, options) => progress.Add(status);

            store.Load(connected => setup.Add(connected), (productId, tier) => { granted++; return true; });
            store.Find("gems_100", 1, "payload");
            Engine.RunFrame();
            store.Dispose();

            Assert.Equal(new[] { false }, setup);
            Assert.Equal(new[] { PurchaseStatus.UnableToFetchData }, progress);
            Assert.Equal(0, granted);
        }
    }
}
