/*
 * Core of a dialogue view: it holds the ContactPresenter facade and exposes its custom property
 * data, category definitions, content items and child dialogues. It publishes three events through
 * hand-written accessors over private delegates. The interface members at the end implement the
 * dialogue callback, lifecycle and trigger interfaces by forwarding to the class's own methods, so
 * outside callers and in-class code share one path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using App.Actions;
using App.Scenes;
using Core;
using Game2;
using Handlers;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
    public abstract partial class DialogueBase : MonoBehaviour, IDialogueCallbacks, IDialogueLifecycle, IDialogueTriggers
    {
        #region Events

        #region events private

        private EventHandler<EventArgs> LoadStartedHandler;

        private EventHandler<EventArgs> LoadCompletedHandler;

        private EventHandler<PayloadEventArgs> TriggerHandler;

        /// <summary>
        /// Subscribers to OnPreloadComplete are stored in LoadStartedHandler, not in
        /// LoadCompletedHandler, which backs OnLoadComplete instead.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public event EventHandler<EventArgs> OnPreloadComplete
        {
            add
            {
                this.LoadStartedHandler += value;
            }
            remove
            {
                this.LoadStartedHandler -= value;
            }
        }

        [Obfuscation(Exclude = true)]
        public event EventHandler<EventArgs> OnLoadComplete
        {
            add
            {
                this.LoadCompletedHandler += value;
            }
            remove
            {
                this.LoadCompletedHandler -= value;
            }
        }

        [Obfuscation(Exclude = true)]
        public event EventHandler<PayloadEventArgs> OnTriggerEvent
        {
            add
            {
                this.TriggerHandler += value;
            }
            remove
            {
                this.TriggerHandler -= value;
            }
        }

        #endregion

        #endregion

        #region Members

        #region members private

        private ContactPresenter facade;

        #endregion

        #region Getter/Setter

        public ContactPresenter GetFacade()
        {
            return this.facade;
        }

        protected void SetFacade(ContactPresenter facade)
        {
            this.facade = facade;
        }

        protected List<IPoolable> GetContentItems()
        {
            return this.contentItems;
        }

        public List<DialogueBase> GetChildDialogues()
        {
            return this.dialogueChildren;
        }

        public PropertyBag GetPropertyBag()
        {
            return CustomData;
        }

        /// <summary>
        /// Wraps PendingTasks read-only; ConditionContainsCategoryBase matches its DefinitionIds
        /// against the Id of these nodes.
        /// </summary>
        public ICollection<LinkedNode> GetCategoryDefinitions()
        {
            return PendingTasks.AsReadOnly();
        }

        #endregion, getter/setter

        #endregion, members

        #region methods

        /// <summary>
        /// Init stores the facade before OnLoadFinishing runs, so that step can already use
        /// GetFacade; AssignFacade only stores it.
        /// </summary>
        public void Init(ContactPresenter facade)
        {
            SetFacade(facade);

            OnLoadFinishing();
        }

        /// <summary>
        /// Because this is virtual, subclasses can add work when a facade is assigned outside Init;
        /// Init itself calls SetFacade, not this method.
        /// </summary>
        public virtual void AssignFacade(ContactPresenter facade)
        {
            SetFacade(facade);
        }

        ContactPresenter IDialogueCallbacks.a() { return GetFacade(); }
        PropertyBag IDialogueCallbacks.A() { return GetPropertyBag(); }
        void IDialogueCallbacks.A(ContactPresenter facade) { AssignFacade(facade); }
        /// <summary>
        /// Load and SetDepthGroup both only reassign the facade through AssignFacade, and neither
        /// runs OnLoadFinishing.
        /// </summary>
        void IDialogueCallbacks.Load(ContactPresenter facade) { AssignFacade(facade); }
        void IDialogueCallbacks.SetDepthGroup(ContactPresenter facade) { AssignFacade(facade); }
        void IDialogueCallbacks.B() { ReleaseChildren(); }
        /// <summary>
        /// Configure merges incoming parameters through AddCustomData, while the trigger member
        /// applies a view data set through ApplyCustomData.
        /// </summary>
        void IDialogueLifecycle.Configure(PropertyBag parameters) { AddCustomData(parameters); }
        void IDialogueTriggers.A(Life.Unity.Model.ViewCustomDataSet data) { ApplyCustomData(data); }

        #endregion
    }
}
