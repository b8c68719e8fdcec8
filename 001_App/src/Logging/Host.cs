using App.Actions;
using App.Threading;

namespace Logging
{
    /// <summary>
    /// The hub: the command registry (requests to handlers), the observer registry
    /// (notifications to mediators and observers) and the service registry. A registry passed as
    /// null is created empty. The getters return the same three registries under the names the
    /// callers use; GetDispatcher is the command registry's Dispatcher side.
    /// </summary>
    public class Host
    {
        private readonly Command commands;
        private readonly ObserverRegistryBase observers;
        private readonly NotificationContext services;

        public Host(Command commands, ObserverRegistryBase observers, NotificationContext services)
        {
            this.commands = commands ?? new Command();
            this.observers = observers ?? new ObserverRegistryBase();
            this.services = services ?? new NotificationContext();
            this.observers.SetHub(this.commands, this.services);
            this.services.SetObservers(this.observers);
        }

        public Command A()
        {
            return this.commands;
        }

        public Command Bus()
        {
            return this.commands;
        }

        public Command Events()
        {
            return this.commands;
        }

        public Command GetNotifications()
        {
            return this.commands;
        }

        public Command GetRequestQueue()
        {
            return this.commands;
        }

        public NotificationContext a()
        {
            return this.services;
        }

        public NotificationContext GetServices()
        {
            return this.services;
        }

        public NotificationContext Services()
        {
            return this.services;
        }

        public IEntityContext B()
        {
            return this.observers;
        }

        public Dispatcher GetDispatcher()
        {
            return this.commands;
        }

        public IEntityContext GetRegistry()
        {
            return this.observers;
        }

        public ObserverRegistryBase GetObservers()
        {
            return this.observers;
        }
    }
}
