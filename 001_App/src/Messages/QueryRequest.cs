/*
 * Holds a source unit and a scope. The handler asks the cache session for the placements returned
 * for that source and attaches each one with its own default rule set.
 */
namespace Messages
{
    public sealed class QueryRequest : Logging.MessageBase<QueryRequest>
    {
        public Nodes.Unit Source;

        public AnimationData.SecondaryItem Scope;
    }
}
namespace Handlers
{
    using QueryRequest = Messages.QueryRequest;
    using System;
    using CacheSession = Sessions.CacheSession;

    internal sealed class QueryHandler : App.Threading.CommandHandler
    {
        private readonly CacheSession session;

        public QueryHandler(CacheSession owner)
        {
            session = owner;
        }

        public override void A(App.Threading.IRequest request)
        {
            var query = request as QueryRequest;
            if (null != query)
            {
                try
                {
                    // The cache's IsMuted is called before the query and IsPlaying runs in
                    // finally, so the pair stays matched even when Query or Attach throws.
                    session.Cache.IsMuted();
                    var placements = session.Query(query.Source, query.Scope);
                    session.Cache.Play();
                    foreach (var placement in placements)
                    {
                        session.Attach(placement);
                    }
                }
                catch (Exception ex)
                {
                    throw new Messages.SessionException(Text2.Messages2.QueryFailed() + ex.Message, ex);
                }
                finally
                {
                    session.Cache.IsPlaying();
                }
            }
        }
    }
}
