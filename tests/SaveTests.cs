using System;
using System.Collections.Generic;
using System.IO;
using App.Threading;
using Archive;
using Commands;
using Core;
using Logging;
using Messages;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The save, written and read back through StoreSession and SettingsArchive as
    /// GameLoaderBrick.ConfigureModules builds them, with the files under a temporary persistent
    /// data path.</summary>
    public class SaveTests
    {
        /// <summary>The coin type that RewardQueuePresenter and OfferWallPresenter credit.</summary>
        private const uint Coins = 13u;

        public SaveTests()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "SaveTests-" + Guid.NewGuid().ToString("N")));
        }

        private static ArchiveOptions Options(bool encrypted)
        {
            ArchiveOptions options = new ArchiveOptions(1);
            if (encrypted)
            {
                options.AddKey("iv-1", "key-1");
            }
            return options;
        }

        /// <summary>Starts the game's state and save modules and loads the save, as the load
        /// sequence does before play.</summary>
        private static ObjectContext Start(ArchiveOptions options)
        {
            ReportOptions definitions = new ReportOptions(0u);
            ReferenceResolver.ResolveReferences(definitions, new Dictionary<string, string>
            {
                { ((IResourceInfo)definitions.Section2()).GetLocation().ToInvariantString(), "[{\"i\":13,\"P188\":0}]" }
            });
            ObjectContext state = new ObjectContext(definitions);
            Host hub = SaveModules.Load(state, options, Application.persistentDataPath);

            // Play: the offer wall credits 100 coins, then the game pauses, which saves.
            hub.A().A((IRequest)new FetchRecordsCommand { StartIndex = Coins, Step = 100L, AutoRelease = true });
            hub.GetNotifications().Notify(new Messages.FlushRequest());
            return state;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ASaveReadsBackTheSameEntries(bool encrypted)
        {
            Start(Options(encrypted));

            ObjectContext restarted = Start(Options(encrypted));

            // Read back 100, then credited 100 more.
            Assert.Equal(200L, restarted.Pages().Store(Coins));
            if (encrypted)
            {
                Assert.Equal(100L, Start(Options(false)).Pages().Store(Coins));
            }
        }
    }
}
