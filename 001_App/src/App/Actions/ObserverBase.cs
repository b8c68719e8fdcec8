using App.Threading;
using Logging;

namespace App.Actions
{
    /// <summary>
    /// An observer registered in the observer registry under a name of its own. Registering it
    /// calls Attach, removing it calls Detach, and every notification delivered to it goes to
    /// Enqueue.
    /// </summary>
    public abstract class ObserverBase : IEntity
    {
        private readonly string name;
        private string tag;
        private IEntityContext context;
        private Command transform;
        private NotificationContext settings;

        protected ObserverBase(string name)
        {
            this.name = name;
        }

        public abstract void Attach();

        public abstract void Detach();

        public abstract void Enqueue(IMessage notification);

        public string GetName()
        {
            return this.name;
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

        void IEntity.Activate()
        {
            this.Attach();
        }

        void IEntity.Deactivate()
        {
            this.Detach();
        }

        void INotificationRouter.A(IMessage message)
        {
            this.Enqueue(message);
        }
    }
}
