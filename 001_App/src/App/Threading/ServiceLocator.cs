using System;

namespace App.Threading
{
    /// <summary>
    /// Base of the services kept in the hub's service registry (Logging.NotificationContext).
    /// A registered service posts its notifications through the observer registry it was given.
    /// T is the service type itself; the name registered is that of the runtime type.
    /// </summary>
    public abstract class ServiceLocator<T> : Logging.IHandlerSink
    {
        private IEntityContext context;

        /// <summary>
        /// The name a service of the given type is registered and found under.
        /// </summary>
        public static string GetTypeName(Type type)
        {
            return type.FullName;
        }

        public static string A(Type type)
        {
            return GetTypeName(type);
        }

        public string GetServiceName()
        {
            return GetTypeName(this.GetType());
        }

        public void SetEntityContext(IEntityContext value)
        {
            this.context = value;
        }

        /// <summary>
        /// The observer registry of the hub, or null while the service is not registered.
        /// GetService, Resolve and A return the same.
        /// </summary>
        public IEntityContext GetEntityContext()
        {
            return this.context;
        }

        public IEntityContext GetService()
        {
            return this.context;
        }

        public IEntityContext Resolve()
        {
            return this.context;
        }

        public IEntityContext A()
        {
            return this.context;
        }

        /// <summary>
        /// Called once the service is registered.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Called once the service is removed.
        /// </summary>
        public virtual void Stop()
        {
        }
    }
}
