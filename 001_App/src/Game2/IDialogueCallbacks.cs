using System;
using App.Actions;
using Core;

namespace Game2
{
    /// <summary>
    /// The dialogue component of a window: it is loaded with a facade, reports preload, load and
    /// trigger events, and is released when the window is reset.
    /// </summary>
    public interface IDialogueCallbacks
    {
        event EventHandler<EventArgs> OnPreloadComplete;
        event EventHandler<EventArgs> OnLoadComplete;
        event EventHandler<PayloadEventArgs> OnTriggerEvent;

        ContactPresenter GetFacade();
        /// <summary>The facade, as GetFacade.</summary>
        ContactPresenter a();
        PropertyBag GetPropertyBag();
        /// <summary>The custom data, as GetPropertyBag.</summary>
        PropertyBag A();

        /// <summary>Sets the facade and runs the load-finishing step, without building the content.</summary>
        void Init(ContactPresenter facade);
        /// <summary>Sets the facade and builds the content; OnLoadComplete follows.</summary>
        void AssignFacade(ContactPresenter facade);
        void A(ContactPresenter facade);
        void Load(ContactPresenter facade);
        void SetDepthGroup(ContactPresenter facade);
        /// <summary>Releases the dialogue and its children.</summary>
        void B();
    }
}
