using System;
using System.Globalization;

namespace Sessions
{
    /// <summary>
    /// Store session, added by the loader when a store exists. It registers the store's publisher
    /// with the host's services, answers the store's receipt checks through a DetailsMessage, and
    /// routes the release, release-all, flush and enable requests to handlers that hold this
    /// session. Dispose reverses the registrations.
    /// </summary>
    public sealed class StateSynchronizer : Commands.CacheBase, IDisposable
    {
        private readonly Logging.Host host;

        private readonly string sourceName;

        private readonly Core.ISceneLoader store;

        private readonly Archive.NamePublisher publisher;

        public StateSynchronizer(Logging.Host o, string p, Core.ISceneLoader q)
        {
            if (null == q)
            {
                throw new ArgumentNullException("q");
            }

            this.host = o;
            this.sourceName = p;
            this.store = q;
            this.store.Resolver += this.Resolve;
            // The publisher is registered before the handlers that use it.
            this.publisher = new Archive.NamePublisher(this.store);
            this.host.a().A(this.publisher);
            this.host.A().RegisterHandler(App.Actions.EventKey<Commands.ReleaseRequest>.BCc, new Collections.ReleaseHandler(this));
            this.host.A().RegisterHandler(App.Actions.EventKey<Commands.ReleaseAllRequest>.BCc, new Collections.ReleaseAllHandler(this));
            this.host.A().RegisterHandler(App.Actions.EventKey<Commands.FlushRequest>.BCc, new Collections.FlushHandler(this));
            this.host.A().RegisterHandler(App.Actions.EventKey<Commands.EnableRequest>.BCc, new Collections.EnableHandler(this));
        }

        public void Dispose()
        {
            this.host.A().Unregister(new[]
            {
                App.Actions.EventKey<Commands.ReleaseRequest>.BCc,
                App.Actions.EventKey<Commands.ReleaseAllRequest>.BCc,
                App.Actions.EventKey<Commands.FlushRequest>.BCc,
                App.Actions.EventKey<Commands.EnableRequest>.BCc
            });
            this.host.a().a<Archive.NamePublisher>();
            this.store.Resolver -= this.Resolve;
        }

        /// <summary>
        /// The publisher that loads product groups and buys products through the store.
        /// </summary>
        internal Archive.NamePublisher GetTracker()
        {
            return this.publisher;
        }

        /// <summary>
        /// Buys the product of the entry. The player's id goes with it as the payload; without a
        /// source under sourceName the payload is empty, and the purchase is reported Invalid
        /// without reaching the store.
        /// </summary>
        internal void LoadPage(Core.TextEntry o)
        {
            if (null == o)
            {
                throw new ArgumentNullException("o");
            }

            Configuration.IAudioSource source = this.host.a().A(this.sourceName) as Configuration.IAudioSource;
            string payload = (null != source) ? source.GetVolume().ToString(CultureInfo.InvariantCulture) : string.Empty;

            this.publisher.PublishName(o.Text, payload);
        }

        /// <summary>
        /// Sent on quit: lets go of the store's connection.
        /// </summary>
        internal void Release()
        {
            this.store.Dispose();
        }

        /// <summary>
        /// Connects the store when enabled; a request that does not enable changes nothing.
        /// </summary>
        internal void Initialize(bool o)
        {
            if (o)
            {
                this.store.Load(this.OnLoaded, this.Accept);
            }
        }

        private void OnLoaded(bool supported)
        {
            if (!supported)
            {
                Log.Notice("Store", "The store is not available.");
            }
        }

        /// <summary>
        /// Only a purchase is delivered; a cancelled or refunded one is refused.
        /// </summary>
        private bool Accept(string productId, Archive.PriceTier tier)
        {
            return Archive.PriceTier.Purchased == tier;
        }

        /// <summary>
        /// Checks a receipt with the server through the account session's DetailsMessage handler.
        /// With no handler, or when the check fails, the result is not enabled, so the store does
        /// not deliver.
        /// </summary>
        private Archive.SyncOptions Resolve(string receipt, string product, string signature)
        {
            Archive.SyncOptions result = null;

            this.host.A().Notify(new Messages.DetailsMessage
            {
                Scope = receipt,
                Key = product,
                Label = signature,
                Callback = value => result = value
            });

            return result ?? new Archive.SyncOptions();
        }
    }
}
