/*
 * Wraps a GANSdkPlugin component on a new GameObject and turns its callbacks into C# events. The
 * constructor gives the plugin one private handler per callback. Initialize passes the stored app
 * id, and StartSession, EndSession and Pause call the plugin without arguments. The start and stop
 * callbacks also keep the flag that IsRunning reports, so it stays false until the plugin reports
 * a start.
 */
using System;
using UnityEngine;

namespace Hud
{
    public class AnalyticsBridge : IDisposable
    {
        private readonly string _appId;
        private readonly GANSdkPlugin _plugin;
        /// <summary>
        /// Set only by the plugin's start and stop callbacks, never directly by StartSession or
        /// EndSession.
        /// </summary>
        private bool _running;

        public event Action Loaded;
        public event Action Opened;
        public event Action Closed;
        public event Action Failed;
        public event Action<string> ErrorReceived;
        public event Action Rewarded;
        public event Action Completed;
        public event Action Skipped;
        public event Action Stopped;
        public event Action Started;

        public AnalyticsBridge(string appId)
        {
            this._appId = appId;
            // Each bridge creates its own GameObject, so constructing two bridges gives two plugin
            // objects.
            this._plugin = new GameObject(Text2.Messages2.jG()).AddComponent<GANSdkPlugin>();
            this._plugin.A(new Action(this.OnPluginStopped));
            this._plugin.B(new Action(this.OnPluginStarted));
            this._plugin.C(new Action(this.OnPluginLoaded));
            this._plugin.D(new Action(this.OnPluginOpened));
            this._plugin.E(new Action(this.OnPluginClosed));
            this._plugin.F(new Action(this.OnPluginFailed));
            this._plugin.A(new Action<string>(this.OnPluginError));
            this._plugin.G(new Action(this.OnPluginRewarded));
            this._plugin.H(new Action(this.OnPluginCompleted));
            this._plugin.I(new Action(this.OnPluginSkipped));
        }

        public bool IsRunning()
        {
            return this._running;
        }

        public void Dispose()
        {
            // Fresh delegates are built here. C# delegates over the same instance and method
            // compare equal, so they match the ones passed in the constructor.
            this._plugin.a(new Action(this.OnPluginStopped));
            this._plugin.b(new Action(this.OnPluginStarted));
            this._plugin.c(new Action(this.OnPluginLoaded));
            this._plugin.d(new Action(this.OnPluginOpened));
            this._plugin.e(new Action(this.OnPluginClosed));
            this._plugin.f(new Action(this.OnPluginFailed));
            this._plugin.a(new Action<string>(this.OnPluginError));
            this._plugin.g(new Action(this.OnPluginRewarded));
            this._plugin.h(new Action(this.OnPluginCompleted));
            this._plugin.i(new Action(this.OnPluginSkipped));
        }

        /// <summary>
        /// This is the only place the app id reaches the plugin.
        /// </summary>
        public void Initialize()
        {
            this._plugin.A(this._appId);
        }

        public void StartSession()
        {
            this._plugin.A();
        }

        public void EndSession()
        {
            this._plugin.a();
        }

        public void Pause()
        {
            this._plugin.B();
        }

        private void OnPluginStopped()
        {
            // Cleared before Stopped is raised, so subscribers already see IsRunning return false.
            this._running = false;

            if (this.Stopped != null)
            {
                this.Stopped();
            }
        }

        private void OnPluginStarted()
        {
            // Set before Started is raised, so subscribers see IsRunning return true.
            this._running = true;

            if (this.Started != null)
            {
                this.Started();
            }
        }

        private void OnPluginLoaded()
        {
            // The remaining handlers only forward to their event; with no subscriber, nothing
            // happens.
            if (this.Loaded != null)
            {
                this.Loaded();
            }
        }

        private void OnPluginOpened()
        {
            if (this.Opened != null)
            {
                this.Opened();
            }
        }

        private void OnPluginClosed()
        {
            if (this.Closed != null)
            {
                this.Closed();
            }
        }

        private void OnPluginFailed()
        {
            if (this.Failed != null)
            {
                this.Failed();
            }
        }

        /// <summary>
        /// The message text is passed through unchanged.
        /// </summary>
        private void OnPluginError(string message)
        {
            if (this.ErrorReceived != null)
            {
                this.ErrorReceived(message);
            }
        }

        private void OnPluginRewarded()
        {
            if (this.Rewarded != null)
            {
                this.Rewarded();
            }
        }

        private void OnPluginCompleted()
        {
            if (this.Completed != null)
            {
                this.Completed();
            }
        }

        private void OnPluginSkipped()
        {
            if (this.Skipped != null)
            {
                this.Skipped();
            }
        }
    };
};
