using System.Collections.Generic;
using App.Threading;

namespace Logging
{
    /// <summary>
    /// The command registry: handlers are registered under request keys, and a request sent is
    /// handed to every handler registered for its key, in the order registered. Requests with
    /// no handler are dropped. As a Dispatcher (Host.GetDispatcher, which the sync rules send their
    /// requests through) it hands each message, a request, to its handlers the same way.
    /// </summary>
    public class Command : Dispatcher
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, List<CommandHandler>> handlers = new Dictionary<string, List<CommandHandler>>();

        public void RegisterHandler(string key, CommandHandler handler)
        {
            lock (this.sync) {
                List<CommandHandler> list;
                if (!this.handlers.TryGetValue(key, out list)) {
                    list = new List<CommandHandler>();
                    this.handlers.Add(key, list);
                }
                list.Add(handler);
            }
            handler.SetOwner(this);
        }

        public void A(string key, CommandHandler handler)
        {
            this.RegisterHandler(key, handler);
        }

        public void Subscribe(string key, CommandHandler handler)
        {
            this.RegisterHandler(key, handler);
        }

        /// <summary>
        /// Removes every handler registered under each key.
        /// </summary>
        public void Unregister(params string[] keys)
        {
            lock (this.sync) {
                foreach (string key in keys)
                    this.handlers.Remove(key);
            }
        }

        public void A(params string[] keys)
        {
            this.Unregister(keys);
        }

        public void Unsubscribe(params string[] keys)
        {
            this.Unregister(keys);
        }

        public bool HasSubscribers(string key)
        {
            lock (this.sync) {
                return this.handlers.ContainsKey(key);
            }
        }

        public bool A(string key)
        {
            return this.HasSubscribers(key);
        }

        /// <summary>
        /// Runs the handlers on the calling thread. The list is copied first, so a handler may
        /// register or unregister while it runs.
        /// </summary>
        public void Notify(IRequest request)
        {
            CommandHandler[] targets;
            lock (this.sync) {
                List<CommandHandler> list;
                if (!this.handlers.TryGetValue(request.GetKey(), out list))
                    return;
                targets = list.ToArray();
            }
            foreach (CommandHandler handler in targets)
                handler.A(request);
        }

        public void A(IRequest request)
        {
            this.Notify(request);
        }

        public void Send(IRequest request)
        {
            this.Notify(request);
        }

        public void Execute(IRequest request)
        {
            this.Notify(request);
        }

        public void Enqueue(IRequest request)
        {
            this.Notify(request);
        }

        public void Publish(IRequest request)
        {
            this.Notify(request);
        }

        void Dispatcher.A(IMessage message)
        {
            this.Notify((IRequest)message);
        }

        void Dispatcher.Post(IMessage message)
        {
            this.Notify((IRequest)message);
        }

        void Dispatcher.Dispatch(IMessage message)
        {
            this.Notify((IRequest)message);
        }

        void Dispatcher.Publish(IMessage message)
        {
            this.Notify((IRequest)message);
        }

        void Dispatcher.Send(IMessage message)
        {
            this.Notify((IRequest)message);
        }
    }
}
