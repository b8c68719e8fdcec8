/*
 * Declares an entity registry that stores IEntity objects by unique id, looks them up by id or
 * type, and routes named notifications to attached observers; each IEntity in turn can read and
 * set the context that holds it.
 */
using Logging;
using App.Threading;
namespace App.Threading
{
    public interface IEntityContext : Dispatcher
    {
        void Attach(IEntity observer, params string[] notifications);
        void Unregister(string notification, IEntity observer);
        IEntity Add(IEntity context);
        IEntity AddAs(IEntity context, string uniqueId);
        IEntity Find(string uniqueId);
        T Get<T>() where T : IEntity;
        /// <summary>
        /// uniqueId defaults to null, so FindAll() with no argument passes null through to the
        /// implementation.
        /// </summary>
        System.Collections.Generic.ICollection<IEntity> FindAll(string uniqueId = null);
        IEntity Lookup(string uniqueId);
        T Resolve<T>() where T : IEntity;
        void Remove(string uniqueId);
        bool Contains(string uniqueId);
        bool Has<T>() where T : IEntity;
    }
    public interface IEntity : Logging.INotificationRouter
    {
        NotificationContext GetSettings();
        void SetSettings(NotificationContext settings);
        IEntityContext GetContext();
        void SetContext(IEntityContext context);
        Logging.Command GetTransform();
        void SetTransform(Logging.Command transform);
        string GetName();
        string GetTag();
        void SetTag(string tag);
        void Activate();
        void Deactivate();
    }
}
