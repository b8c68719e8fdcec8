using System;
using System.Collections.Generic;
using App.Threading;
using Commands;
using Core;
using Handlers;
using Logging;
using Sessions;
using Xunit;

namespace Tests
{
    /// <summary>The item-cache commands, sent through the hub to the handlers the game's PathPlanner
    /// registers, on a game state built the way GameLoaderBrick builds it.</summary>
    public class CommandTests
    {
        /// <summary>The coin type that RewardQueuePresenter and OfferWallPresenter credit.</summary>
        private const uint Coins = 13u;

        /// <summary>An effect entry that grants 40 coins.</summary>
        private const uint CoinGrant = 500u;

        private readonly ReportOptions options;
        private readonly ObjectContext context;
        private readonly Host hub;

        public CommandTests()
        {
            // The definitions, read from their tables as ResourceLoader.LoadBundle reads them: the
            // coins range never goes below 0, and the grant entry's parent is the coins range.
            this.options = new ReportOptions(0u);
            Dictionary<string, string> tables = new Dictionary<string, string>
            {
                { ((IResourceInfo)this.options.Section2()).GetLocation().ToInvariantString(), "[{\"i\":13,\"P188\":0}]" },
                { ((IResourceInfo)this.options.Section6()).GetLocation().ToInvariantString(), "[{\"i\":500,\"P25\":13,\"P1\":40}]" }
            };
            ReferenceResolver.ResolveReferences(this.options, tables);
            this.context = new ObjectContext(this.options);

            // The hub as ResourceLoader.CreateLogger makes it, and the planner as GameLoaderBrick
            // adds it, here without a scheduler.
            this.hub = new Host(null, new Nodes.ObserverRegistry(new CallbackScheduler()), null);
            new PathPlanner(this.hub, this.context, null, new Configuration.CacheStore(), () => DateTime.UtcNow.Ticks, 100);
        }

        private IList<QuantifiedNode> Fetch(uint type, long count)
        {
            IList<QuantifiedNode> records = null;
            this.hub.A().A((IRequest)new FetchRecordsCommand { StartIndex = type, Step = count, AutoRelease = true, OnComplete = results => records = results });
            return records;
        }

        [Fact]
        public void AddItemsRaisesTheCountTheStateReports()
        {
            Assert.Equal(0L, this.context.Pages().Store(Coins));

            AddItemsCommand grant = new AddItemsCommand
            {
                Entries = new List<MappedEntry> { this.options.Section6().Find(CoinGrant) },
                Ratio = 1f,
                AutoRelease = true
            };
            this.hub.A().A((IRequest)grant);

            Assert.Equal(40L, this.context.Pages().Store(Coins));

            this.hub.GetNotifications().Notify(grant);

            Assert.Equal(80L, this.context.Pages().Store(Coins));
        }

        [Fact]
        public void FetchRecordsCreditsTheStepAndHandsBackTheRecord()
        {
            IList<QuantifiedNode> records = this.Fetch(Coins, 100L);

            Assert.IsType<Nodes.StatisticsRecord>(Assert.Single(records));
            Assert.Equal(100L, this.context.Pages().Store(Coins));
        }

        [Fact]
        public void ATakeBeyondTheStockStopsAtTheRangeFloor()
        {
            QuantifiedNode record = Assert.Single(this.Fetch(Coins, 100L));

            this.hub.A().A((IRequest)new CheckItemCommand { Id = record.Index, Duration = 30L, AutoRelease = true });

            Assert.Equal(70L, this.context.Pages().Store(Coins));

            // 150 more than the 70 held: the 80 beyond the stock are not taken.
            this.hub.A().A((IRequest)new CheckItemCommand { Id = record.Index, Duration = 150L, AutoRelease = true });

            Assert.Equal(0L, this.context.Pages().Store(Coins));
        }

        /// <summary>A stamped record is tracked once, however many types it has (the tracker hears
        /// the change once for each): once due, it is handed out once, and its one take
        /// (PathPlanner's flush) finds it.</summary>
        [Fact]
        public void AStampedRecordFallsDueOnce()
        {
            App.Scenery.ItemTracker tracker = (App.Scenery.ItemTracker)this.hub.GetServices().A(App.Scenery.ItemTracker.TypeName);
            tracker.Stamp(tracker.Fetch<Nodes.TimedRecord2>(), 1L);

            List<QuantifiedNode> due;
            Assert.True(tracker.TakeTracked(out due));
            Assert.Single(due);
        }

        [Fact]
        public void ATakeOfAnItemNotHeldIsRefused()
        {
            this.Fetch(Coins, 100L);

            PlanningException refused = Assert.Throws<PlanningException>(() => this.hub.A().A((IRequest)new CheckItemCommand { Id = 987654u, AutoRelease = true }));

            Assert.IsType<ArgumentNullException>(refused.InnerException);
            Assert.Equal(100L, this.context.Pages().Store(Coins));
        }
    }
}
