using App.Threading;
using Logging;

namespace App.Actions
{
    /// <summary>
    /// Base of the mediators. Registering one in the observer registry gives it the hub's
    /// observer registry (GetContext), command registry (GetTransform) and service registry
    /// (GetSettings), then calls Activate; removing it calls Deactivate. Notifications delivered
    /// to it go to HandleMessage. Its name is the name of T. The other getters return the same
    /// three registries under the names the callers use.
    /// </summary>
    public abstract class Context<T> : IEntity
    {
        private string tag;
        private IEntityContext context;
        private Command transform;
        private NotificationContext settings;

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual void HandleMessage(IMessage message)
        {
        }

        void INotificationRouter.A(IMessage message)
        {
            this.HandleMessage(message);
        }

        public string GetName()
        {
            return typeof(T).Name;
        }

        public string GetTag()
        {
            return this.tag;
        }

        public void SetTag(string value)
        {
            this.tag = value;
        }

        public IEntityContext GetContext()
        {
            return this.context;
        }

        public void SetContext(IEntityContext value)
        {
            this.context = value;
        }

        public Command GetTransform()
        {
            return this.transform;
        }

        public void SetTransform(Command value)
        {
            this.transform = value;
        }

        public NotificationContext GetSettings()
        {
            return this.settings;
        }

        public void SetSettings(NotificationContext value)
        {
            this.settings = value;
        }

        public IEntityContext B()
        {
            return this.context;
        }

        public IEntityContext GetEvents()
        {
            return this.context;
        }

        public IEntityContext GetEntityContext()
        {
            return this.context;
        }

        public IEntityContext GetRouter()
        {
            return this.context;
        }

        public IEntityContext GetDispatcher()
        {
            return this.context;
        }

        public Command b()
        {
            return this.transform;
        }

        public Command GetCommandSender()
        {
            return this.transform;
        }

        public Command GetCommands()
        {
            return this.transform;
        }

        public Command GetRequestQueue()
        {
            return this.transform;
        }

        public NotificationContext a()
        {
            return this.settings;
        }

        public NotificationContext GetModels()
        {
            return this.settings;
        }
    }
}
