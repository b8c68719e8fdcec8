using System;
using System.Collections.Generic;
using App.Threading;

namespace Logging
{
    /// <summary>
    /// The service registry: one service per name, the name of its runtime type. A service is
    /// started when registered and stopped when removed. A&lt;T&gt;, Get&lt;T&gt; and
    /// Resolve&lt;T&gt; return null when no service of that type is registered.
    /// </summary>
    public class NotificationContext
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, object> services = new Dictionary<string, object>();
        private readonly Dictionary<string, Action> stops = new Dictionary<string, Action>();
        private IEntityContext observers;

        internal void SetObservers(IEntityContext value)
        {
            this.observers = value;
        }

        /// <summary>
        /// A service already registered under the same name is stopped and replaced.
        /// </summary>
        public void Register<T>(ServiceLocator<T> service)
        {
            string name = service.GetServiceName();
            this.Remove(name);
            service.SetEntityContext(this.observers);
            lock (this.sync) {
                this.services[name] = service;
                this.stops[name] = service.Stop;
            }
            service.Start();
        }

        public void A<T>(ServiceLocator<T> service)
        {
            this.Register(service);
        }

        public object Find(string name)
        {
            lock (this.sync) {
                object service;
                return this.services.TryGetValue(name, out service) ? service : null;
            }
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
            Action stop;
            lock (this.sync) {
                if (!this.stops.TryGetValue(name, out stop))
                    return;
                this.stops.Remove(name);
                this.services.Remove(name);
            }
            stop();
        }
    }
}
