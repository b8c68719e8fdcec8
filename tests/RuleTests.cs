using System.Collections.Generic;
using App.Actions;
using App.Scenery;
using App.Threading;
using Archive;
using Collections;
using Commands;
using Logging;
using Sessions;
using Xunit;

namespace Tests
{
    /// <summary>The rule framework, through the cloud-sync rule tree SyncPipeline builds, run on a
    /// sync state without a cloud service as GameLoaderBrick's load sequence sends it.</summary>
    public class RuleTests
    {
        /// <summary>Takes the sync requests the rules send back through the hub.</summary>
        private sealed class SyncListener : CommandHandler
        {
            public readonly List<ExtendedRequest> Received = new List<ExtendedRequest>();

            public override void A(IRequest request)
            {
                this.Received.Add((ExtendedRequest)request);
            }
        }

        private readonly Host hub = new Host(null, null, null);
        private readonly List<SyncNotice> notices = new List<SyncNotice>();
        private readonly SyncListener listener = new SyncListener();
        private readonly SyncPipeline rules = new SyncPipeline();

        public RuleTests()
        {
            // The journal as StoreSession registers it, without an archive, and its notices as
            // DialogRouter takes them.
            Configuration.Notifier journal = new Configuration.Notifier();
            this.hub.Services().Register(journal);
            journal.AddHandler((notice, reply, pending, current) => this.notices.Add(notice));
            this.hub.A().RegisterHandler(EventKey<ExtendedRequest>.Key, this.listener);
        }

        [Fact]
        public void AGuardWhosePredicateFailsRunsNothing()
        {
            // A retry (Attempts 1) reported with neither a failure nor a stop: the guards in front
            // of the failure and success steps fail, and only the closing Retried notice runs. The
            // save rules' guard fails too (not loading); past it the journal's missing archive
            // would throw.
            SyncStatus status = new SyncStatus(null) { Attempts = 1 };

            this.rules.Handle(this.hub, status, new CompleteEvent());

            Assert.Equal(new[] { SyncNotice.Retried }, this.notices);
            Assert.Null(status.Succeeded);
            Assert.False(status.IsLoading);
            Assert.Equal(1, status.Attempts);
            Assert.Empty(this.listener.Received);
        }

        [Fact]
        public void ASequenceRunsEveryStepAndAChoiceStopsAtTheFirstThatSucceeds()
        {
            // A stop during a retry passes the failure guard: its sequence marks the run failed,
            // raises Failed, sets loading and sends the state again, in that order; the choice
            // then stops there, so the Retried fallback after it does not run.
            SyncStatus status = new SyncStatus(null) { Attempts = 1 };

            this.rules.Handle(this.hub, status, new StopEvent());

            Assert.Equal(new[] { SyncNotice.Failed }, this.notices);
            Assert.False(status.Succeeded);
            Assert.True(status.IsLoading);
            ExtendedRequest again = Assert.Single(this.listener.Received);
            Assert.Same(status, again.Target);
            Assert.Same(this.rules, again.Origin);
            Assert.Null(again.Context);
        }
    }
}
