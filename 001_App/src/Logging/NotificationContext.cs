using System.Collections.Generic;
using App.Threading;

namespace Logging
{
    /// <summary>
    /// The service registry: one service per name, the name of its runtime type. A service is
    /// started when registered and stopped when removed. The lookups return null when no service
    /// of that name or type is registered. The members under two or three names are one
    /// operation each, under the names the callers use.
    /// </summary>
    public class NotificationContext
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, IHandlerSink> services = new Dictionary<string, IHandlerSink>();
        private IEntityContext observers;

        internal void SetObservers(IEntityContext value)
        {
            this.observers = value;
        }

        /// <summary>
        /// A service already registered under the same name is stopped and replaced.
        /// </summary>
        public void Register(IHandlerSink service)
        {
            string name = service.GetServiceName();
            this.Remove(name);
            service.SetEntityContext(this.observers);
            lock (this.sync) {
                this.services[name] = service;
            }
            service.Start();
        }

        public void A(IHandlerSink service)
        {
            this.Register(service);
        }

        public object Find(string name)
        {
            lock (this.sync) {
                IHandlerSink service;
                return this.services.TryGetValue(name, out service) ? service : null;
            }
        }

        public object A(string name)
        {
            return this.Find(name);
        }

        public T Get<T>() where T : class
        {
            return this.Find(ServiceLocator<T>.GetTypeName(typeof(T))) as T;
        }

        public T A<T>() where T : class
        {
            return this.Get<T>();
        }

        public T Resolve<T>() where T : class
        {
            return this.Get<T>();
        }

        public bool Has<T>()
        {
            return this.Find(ServiceLocator<T>.GetTypeName(typeof(T))) != null;
        }

        public bool B<T>()
        {
            return this.Has<T>();
        }

        public void Unregister<T>()
        {
            this.Remove(ServiceLocator<T>.GetTypeName(typeof(T)));
        }

        public void a<T>()
        {
            this.Unregister<T>();
        }

        private void Remove(string name)
        {
            IHandlerSink service;
            lock (this.sync) {
                if (!this.services.TryGetValue(name, out service))
                    return;
                this.services.Remove(name);
            }
            service.Stop();
        }
    }
}
