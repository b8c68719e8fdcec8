/*
 * Builds, per GetOperation call, an ObjectSelector of seven filter-handler pairs, each handler
 * bound to this MessageHandler.
 */
namespace App.Scenery
{
    using global::Text2;
    using global::Game2;
    using global::App.Threading;

    public class ListTreeBuilder : global::Game2.MessageHandler
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public override RuleNode<object> GetOperation()
        {
            // The five nested Queue, Pending, Order, Object and Notify pairs come first. The
            // EjFilter pair passes Messages2.iB(), read at build time, to ViewDataHandler;
            // FormTreeBuilder sends the same value under its own EjFilter. DataMessageHandler
            // behind HhWrapperFilter comes last.
            return new global::Behaviors.ObjectSelector(new RuleNode<object>[]
                            {
                                new MessageHandler.QueueMessageFilter(new MessageHandler.QueueMessageHandler(this)),
                                new MessageHandler.PendingMessageFilter(new MessageHandler.PendingMessageHandler(this)),
                                new MessageHandler.OrderMessageFilter(new MessageHandler.OrderMessageHandler(this)),
                                new MessageHandler.ObjectMessageFilter(new MessageHandler.ObjectMessageHandler(this)),
                                new MessageHandler.NotifyMessageFilter(new MessageHandler.NotifyMessageHandler(this)),
                                new PredicateSet.EjFilter(
                                    new MessageHandler.ViewDataHandler(this, Messages2.iB())),
                                new PredicateSet.HhWrapperFilter(new MessageHandler.DataMessageHandler(this))
                            });
        }
    }
}
