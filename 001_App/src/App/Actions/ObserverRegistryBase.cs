using System;
using System.Collections.Generic;
using App.Threading;
using Logging;

namespace App.Actions
{
    /// <summary>
    /// The observer registry: keeps the registered entities (mediators) in the order registered,
    /// and for each notification key the observers that receive it, also in that order. A
    /// notification sent is handed to each observer of its key through INotificationRouter.A.
    /// </summary>
    public class ObserverRegistryBase : IEntityContext
    {
        /// <summary>
        /// Observers by notification key.
        /// </summary>
        protected readonly Dictionary<string, List<IEntity>> BbV = new Dictionary<string, List<IEntity>>();
        private readonly List<IEntity> entities = new List<IEntity>();
        private readonly object sync = new object();
        private Command commands;
        private NotificationContext services;

        internal void SetHub(Command commandRegistry, NotificationContext serviceRegistry)
        {
            this.commands = commandRegistry;
            this.services = serviceRegistry;
        }

        /// <summary>
        /// Adds the observer to each key; an observer already on a key is not added twice.
        /// </summary>
        public virtual void Register(IEntity observer, params string[] notifications)
        {
            lock (this.sync) {
                foreach (string key in notifications) {
                    List<IEntity> list;
                    if (!this.BbV.TryGetValue(key, out list)) {
                        list = new List<IEntity>();
                        this.BbV.Add(key, list);
                    }
                    if (!list.Contains(observer))
                        list.Add(observer);
                }
            }
        }

        /// <summary>
        /// Registers a mediator in the group (Subscribe), as the loader's RegisterMediator does;
        /// a call with an entity and at most one name binds here rather than to the observer form
        /// above, whose names are notification keys.
        /// </summary>
        public IEntity Register(IEntity mediator, string group = "")
        {
            return this.Subscribe(mediator, group);
        }

        public virtual void Unregister(string notification, IEntity observer)
        {
            lock (this.sync) {
                List<IEntity> list;
                if (this.BbV.TryGetValue(notification, out list)) {
                    list.Remove(observer);
                    if (list.Count == 0)
                        this.BbV.Remove(notification);
                }
            }
        }

        /// <summary>
        /// Registers the entity under its name with the given tag, hands it the hub's registries
        /// and then activates it. An entity whose name is taken is not registered again; the one
        /// registered is returned.
        /// </summary>
        public virtual IEntity Subscribe(IEntity entity, string tag)
        {
            lock (this.sync) {
                IEntity existing = this.FindEntity(entity.GetName());
                if (existing != null)
                    return existing;
                entity.SetTag(tag);
                entity.SetContext(this);
                entity.SetTransform(this.commands);
                entity.SetSettings(this.services);
                this.entities.Add(entity);
            }
            entity.Activate();
            return entity;
        }

        /// <summary>
        /// Removes the named entity and its observations, deactivates it and returns it; null
        /// when no entity has that name.
        /// </summary>
        public virtual IEntity RemoveObserver(string name)
        {
            IEntity entity;
            lock (this.sync) {
                entity = this.FindEntity(name);
                if (entity == null)
                    return null;
                this.entities.Remove(entity);
                foreach (string key in new List<string>(this.BbV.Keys)) {
                    this.BbV[key].Remove(entity);
                    if (this.BbV[key].Count == 0)
                        this.BbV.Remove(key);
                }
            }
            entity.Deactivate();
            return entity;
        }

        private IEntity FindEntity(string name)
        {
            foreach (IEntity entity in this.entities) {
                if (entity.GetName() == name)
                    return entity;
            }
            return null;
        }

        public void Attach(IEntity observer, params string[] notifications)
        {
            this.Register(observer, notifications);
        }

        public IEntity Add(IEntity context)
        {
            return this.Subscribe(context, context.GetTag());
        }

        public IEntity AddAs(IEntity context, string uniqueId)
        {
            return this.Subscribe(context, uniqueId);
        }

        public IEntity Find(string uniqueId)
        {
            lock (this.sync) {
                return this.FindEntity(uniqueId);
            }
        }

        public IEntity Lookup(string uniqueId)
        {
            return this.Find(uniqueId);
        }

        /// <summary>
        /// The entities registered with the given tag, or all of them for null, in the order
        /// registered.
        /// </summary>
        public ICollection<IEntity> FindAll(string uniqueId = null)
        {
            List<IEntity> found = new List<IEntity>();
            lock (this.sync) {
                foreach (IEntity entity in this.entities) {
                    if (uniqueId == null || entity.GetTag() == uniqueId)
                        found.Add(entity);
                }
            }
            return found;
        }

        public T Get<T>() where T : IEntity
        {
            lock (this.sync) {
                foreach (IEntity entity in this.entities) {
                    if (entity is T)
                        return (T)entity;
                }
            }
            return default(T);
        }

        public T Resolve<T>() where T : IEntity
        {
            return this.Get<T>();
        }

        public void Remove(string uniqueId)
        {
            this.RemoveObserver(uniqueId);
        }

        public bool Contains(string uniqueId)
        {
            return this.Find(uniqueId) != null;
        }

        public bool Has<T>() where T : IEntity
        {
            return this.Get<T>() != null;
        }

        /// <summary>
        /// Hands the notification to the observers of its key on the calling thread. The list is
        /// copied first, so an observer may register or unregister while it runs.
        /// </summary>
        public void Send(IMessage message)
        {
            IEntity[] targets;
            lock (this.sync) {
                List<IEntity> list;
                if (!this.BbV.TryGetValue(message.GetKey(), out list))
                    return;
                targets = list.ToArray();
            }
            foreach (IEntity observer in targets)
                observer.A(message);
        }

        public void A(IMessage message)
        {
            this.Send(message);
        }

        public void Post(IMessage message)
        {
            this.Send(message);
        }

        public void Dispatch(IMessage message)
        {
            this.Send(message);
        }

        public void Publish(IMessage message)
        {
            this.Send(message);
        }
    }
}
