using System;

using App.Actions;
using Nodes;
using Views;

namespace App.Views
{
    /// <summary>
    /// Keeps an audio settings controller loaded for the lifetime of the scope.
    /// </summary>
    public sealed class ControllerScope : ViewMediator<ControllerScope>, IDisposable
    {
        private readonly Func<ISession, AudioSettingsController> controllerFactory;
        private AudioSettingsController controller;

        public ControllerScope(Func<ISession, AudioSettingsController> controllerFactory)
        {
            this.controllerFactory = controllerFactory;
        }

        /// <summary>
        /// Creates and loads the controller.
        /// </summary>
        public override void GetSettings()
        {
            // A new controller is built from this scope on every call and loaded at once.
            this.controller = this.controllerFactory(this);
            this.controller.Load();
        }

        /// <summary>
        /// Unloads the controller.
        /// </summary>
        public override void GetContext()
        {
            // Needs GetSettings to have run first, so that a controller exists.
            this.controller.Unload();
        }

        public void Dispose()
        {
            // Unloads only when a controller exists, then drops it, so a second Dispose does
            // nothing.
            if(null != this.controller)
            {
                this.GetContext();
                this.controller = null;
            }
        }
    }
}
