/*
 * Moves the game camera in two ways: eased moves towards map items, and free panning and zooming
 * from touch or mouse input. A MoveTweenData message reaches MoveTweenHandler, which hands it to a
 * TweenDriver that its factory builds when the mediator starts. The driver queues a TweenState and
 * advances all queued tweens on each window input event. TweenCommand creates a
 * CameraPanController on start and subscribes it to window input, unsubscribing it again in
 * GetContext. Neither driver stores the camera pose; each reads the current position or zoom from
 * the presenter's camera and writes a new one.
 */
using System;
using System.Collections.Generic;

using App.Actions;
using App.Threading;
using Common2;
using Game2;
using Handlers;
using Life.Unity.Utility;
using Logging;
using Nodes;
using Text2;
using Views;

using UnityEngine;

namespace App.Views
{
    /// <summary>
    /// Requests a camera move towards a map item.
    /// </summary>
    public sealed class MoveTweenData : DataModel<MoveTweenData>
    {
        /// <summary>
        /// Map item the camera heads for; its position is read again on every step, so a moving
        /// item is followed.
        /// </summary>
        public MapItem              Target;
        /// <summary>
        /// Added to the target's position before the conversion to Unity space, shifting where the
        /// camera stops.
        /// </summary>
        public ClientConfig         Offset;
        public float                Duration;
        public float                Strength;

        public bool                 Loop;
    }

    /// <summary>
    /// Forwards camera move requests to the tween driver.
    /// </summary>
    public sealed class MoveTweenHandler : ViewMediator<MoveTweenHandler>
    {
        /// <summary>
        /// Builds the driver from this mediator acting as the session; it is called in GetSettings,
        /// so HandleMessage relies on GetSettings having run first.
        /// </summary>
        private Func<ISession, TweenDriver> driverFactory;
        private TweenDriver driver;

        public MoveTweenHandler(Func<ISession, TweenDriver> driverFactory)
        {
            this.driverFactory = driverFactory;
        }

        public override void GetSettings()
        {
            // The driver must exist before listeners are notified, since a move request may arrive
            // right after.
            this.driver = this.driverFactory(this);
            this.NotifyListeners();
        }

        /// <summary>
        /// Register the handler for camera move requests.
        /// </summary>
        public override void Activate()
        {
            ((Context<MoveTweenHandler>)this).GetContext().Attach(this, new string[] { EventKey<MoveTweenData>.Id });
        }

        public override void HandleMessage(IMessage message)
        {
            if(((IMessage)message).GetKey() == EventKey<MoveTweenData>.Id)
            {
                MoveTweenData data = message as MoveTweenData;
                // Each message queues a separate tween; existing tweens are not replaced.
                this.driver.AddTween(data.Target, data.Offset, data.Duration, data.Strength, data.Loop);
            }
        }
    }

    /// <summary>
    /// Moves the camera with an eased motion towards map items.
    /// </summary>
    public sealed class TweenDriver
    {
        private readonly ContactPresenter presenter;
        private readonly WidgetWindow[] windows;
        private readonly List<TweenState> tweens = new List<TweenState>();

        /// <summary>
        /// Subscribes to every given window at construction and has no matching unsubscribe, so
        /// input events drive the tweens for as long as the windows raise them.
        /// </summary>
        public TweenDriver(ISession session, WidgetWindow[] windows)
        {
            this.presenter = session.GetName();
            this.windows = windows;
            foreach(WidgetWindow window in this.windows)
            {
                window.StateChanged(new EventHandler<WidgetWindow.WindowInputEventArgs>(this.OnWindowInput));
            }
        }

        internal void AddTween(MapItem target, ClientConfig offset, float duration, float strength, bool loop)
        {
            // The start position is taken when the request arrives, not on the first step, so the
            // whole move runs from the camera's pose at that moment.
            this.tweens.Add(new TweenState
            {
                Target = target,
                Offset = offset,
                StartPosition = this.presenter.Cache().GetCamera().GetPosition(),
                Elapsed = 0f,
                Duration = duration,
                Strength = strength,
                Loop = loop
            });
        }

        private void OnWindowInput(object sender, WidgetWindow.WindowInputEventArgs args)
        {
            // The event's Value is used as the elapsed time for this step.
            this.Advance(args.Value());
        }

        private void Advance(float deltaTime)
        {
            // Runs backwards so RemoveAt does not shift entries that are still to be visited.
            for(int i = this.tweens.Count - 1; i >= 0; i--)
            {
                TweenState tween = this.tweens[i];
                // Time advances even when the target is missing, so a tween for an absent item
                // still expires after its duration.
                tween.Elapsed += deltaTime;

                if(this.presenter.Context().Contains((QuantifiedNode)tween.Target))
                {
                    ButterflyBody body = this.presenter.Context().Fetch(tween.Target);

                    // Ease out the movement.
                    float progress = Mathf.Clamp01(tween.Elapsed / tween.Duration);
                    // Sine, then 1 - (1 - s)^2, gives a strong ease out; for example half the
                    // duration gives p 0.5, s 0.707, 1 - 0.293^2 = 0.914 of the way.
                    progress = Mathf.Sin(0.5f * Mathf.PI * progress);
                    progress = 1f - progress;
                    progress = 1f - progress * progress;

                    Vector3 destination = UnityConversionHelper.CommonToUnity(
                        Life.Unity.Application.UnityConfig.IsometricTransform.InverseTransform(body.GetPosition()) + tween.Offset);
                    // Keeps the camera's depth at its start value so only the plane position
                    // moves.
                    destination.z = tween.StartPosition.z;

                    this.presenter.Cache().GetCamera().SetPosition(Vector3.Lerp(tween.StartPosition, destination, progress));
                }

                // Strictly greater, so a tween that reaches its duration exactly gets one more
                // step at full progress before it is dropped.
                if(tween.Elapsed > tween.Duration)
                {
                    this.tweens.RemoveAt(i);
                }
            }
        }

        private class TweenState
        {
            public MapItem Target;
            public ClientConfig Offset;
            public Vector3 StartPosition;
            public float Elapsed;
            public float Duration;
            public float Strength;
            public bool Loop;
        }
    }

    /// <summary>
    /// Enables the camera panning while active.
    /// </summary>
    public sealed class TweenCommand : ViewMediator<TweenCommand>
    {
        private readonly Func<ISession, CameraPanController> controllerFactory;
        private CameraPanController controller;

        public TweenCommand(Func<ISession, CameraPanController> controllerFactory)
        {
            this.controllerFactory = controllerFactory;
        }

        /// <summary>
        /// Creates the controller and enables panning before listeners are notified, so input is
        /// handled from the start.
        /// </summary>
        public override void GetSettings()
        {
            this.controller = this.controllerFactory(this);
            this.controller.SetEnabled(true);
            this.NotifyListeners();
        }

        /// <summary>
        /// Turns panning off; GetSettings must have run, as the controller is created there.
        /// </summary>
        public override void GetContext()
        {
            this.controller.SetEnabled(false);
        }
    }

    /// <summary>
    /// Camera controller. Pans and zooms the camera by touch or mouse input.
    /// </summary>
    public sealed class CameraPanController
    {
        private readonly ContactPresenter presenter;
        private readonly WidgetWindow[] windows;
        /// <summary>
        /// Accumulated pointer movement of the current single touch, reset to zero once no finger
        /// is down.
        /// </summary>
        private float dragDistance;
        private readonly float dragThreshold = 1f;
        /// <summary>
        /// Scales the per-call slowdown: speed drops by speed * damping * deltaTime.
        /// </summary>
        private readonly float damping = 10f;
        private Vector3 velocity = Vector3.zero;

        public CameraPanController(ISession session, WidgetWindow[] windows)
        {
            this.presenter = session.GetName();
            this.windows = windows;
        }

        /// <summary>
        /// Enabling subscribes OnWindowInput to each window through StateChanged; disabling removes
        /// it through StateChanged2.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if(enabled)
            {
                foreach(WidgetWindow window in this.windows)
                {
                    window.StateChanged(new EventHandler<WidgetWindow.WindowInputEventArgs>(this.OnWindowInput));
                }
                return;
            }

            foreach(WidgetWindow window in this.windows)
            {
                window.StateChanged2(new EventHandler<WidgetWindow.WindowInputEventArgs>(this.OnWindowInput));
            }
        }

        private void OnWindowInput(object sender, WidgetWindow.WindowInputEventArgs args)
        {
            this.HandleInput(args);
        }

        private void HandleInput(WidgetWindow.WindowInputEventArgs args)
        {
            bool handled = false;

            // Mobile players take touch input; every other platform uses the mouse button and the
            // scroll axis.
            if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(Input.touchCount == 0)
                {
                    this.dragDistance = 0f;
                }
                else if(Input.touchCount == 1
                    && Input.touches[0].phase != TouchPhase.Ended
                    && Input.touches[0].phase != TouchPhase.Canceled)
                {
                    // A drag only starts panning after the summed movement passes dragThreshold;
                    // for example deltas of 0.4 per frame start moving the camera on the third
                    // frame (1.2 > 1).
                    this.dragDistance += args.Input().GetPointerWorld().magnitude;
                    if(this.dragThreshold < this.dragDistance)
                    {
                        // The last pan delta is kept as velocity so the camera keeps gliding after
                        // release.
                        this.velocity = args.Input().GetPointerWorld();
                        handled = true;
                        this.presenter.Cache().GetCamera().SetPosition(this.presenter.Cache().GetCamera().GetPosition() + args.Input().GetPointerWorld());
                    }
                }
                else if(Input.touchCount == 2)
                {
                    this.velocity = Vector3.zero;
                    handled = true;

                    // Pinch zoom.
                    Vector2 current = Input.touches[0].position - Input.touches[1].position;
                    Vector2 previous = (Input.touches[0].position - Input.touches[0].deltaPosition)
                        - (Input.touches[1].position - Input.touches[1].deltaPosition);
                    // Positive when the fingers spread apart; the zoom value is then lowered by
                    // pinch * 1.5 * deltaTime.
                    float pinch = current.magnitude - previous.magnitude;

                    this.presenter.Cache().GetCamera().SetZoom(this.presenter.Cache().GetCamera().GetZoom() - pinch * 1.5f * args.Value());
                }
            }
            else
            {
                if(Input.GetMouseButton(0))
                {
                    this.velocity = args.Input().GetPointerWorld();
                    handled = true;
                    this.presenter.Cache().GetCamera().SetPosition(this.presenter.Cache().GetCamera().GetPosition() + args.Input().GetPointerWorld());
                }

                float scroll = Input.GetAxis(Messages2.jd());
                if(scroll > 0f)
                {
                    this.velocity = Vector3.zero;
                    handled = true;
                }

                // The zoom changes by scroll * 500 * deltaTime for either sign, but only a
                // positive scroll zeroes the velocity and counts as handled.
                this.presenter.Cache().GetCamera().SetZoom(this.presenter.Cache().GetCamera().GetZoom() + scroll * 500f * args.Value());
            }

            // Inertia applies only on calls where no drag, pinch or positive scroll moved the
            // camera.
            if(!handled)
            {
                this.Decelerate(args.Value());
            }
        }

        private void Decelerate(float deltaTime)
        {
            float speed = this.velocity.magnitude;
            if(speed > 0f)
            {
                // Speed becomes speed * (1 - 10 * deltaTime), floored at zero; at deltaTime 0.05
                // it halves per call, and from 0.1 upwards it stops at once.
                this.velocity = this.velocity.normalized * Mathf.Max(0f, speed - deltaTime * speed * this.damping);
                if(this.velocity.sqrMagnitude > 0f)
                {
                    // The velocity is added as a whole offset per call, not scaled by deltaTime.
                    this.presenter.Cache().GetCamera().SetPosition(this.presenter.Cache().GetCamera().GetPosition() + this.velocity);
                }
            }
        }
    }
}
