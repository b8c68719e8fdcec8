namespace App.Views
{

    /// <summary>
    /// Class WidgetWindow.
    /// </summary>
    /// <remarks>This class represents a widget in the internal widget hierarchy. This widget could be any type.</remarks>
    public class WidgetWindow : App.Core.Table<WidgetWindow, LifeViewMonoBehaviour.WidgetWindowBase>, System.IDisposable, System.ICloneable
    {
        #region Fields

        /// <summary>
        /// The designated window
        /// </summary>
        private Game2.IDialogueCallbacks windowComponent;

        /// <summary>
        /// updating the state of the widget including the sub widgets
        /// </summary>
        private System.EventHandler<WidgetWindow.WindowInputEventArgs> inputHandler;

        /// <summary>
        /// Raised by IsActive(bool) only when the value changes, with null as the event arguments.
        /// </summary>
        private System.EventHandler<System.EventArgs> stateChanged;

        /// <summary>
        /// The widget visibility.
        /// </summary>
        private WidgetWindow.WindowVisibility visibility;

        /// <summary>
        /// The active state.
        /// </summary>
        private System.Boolean isActive;

        /// <summary>
        /// The widget is enabled or disabled manually
        /// </summary>
        private System.Boolean manuallyEnabled;

        /// <summary>
        ///  The last applied visible state of this window
        /// </summary>
        private System.Nullable<System.Boolean> lastVisible;

        /// <summary>
        /// The widget is enabled or disabled by its controller
        /// </summary>
        private System.Boolean controllerEnabled = true;

        /// <summary>
        /// The blocking widgets
        /// </summary>
        private short[] componentIds;

        /// <summary>
        /// The key.
        /// </summary>
        private System.String name;

        /// <summary>
        /// The controller.
        /// </summary>
        private WidgetManager owner;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetWindow" /> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="nguiWidget">The NGUI widget.</param>
        /// <param name="key">The key.</param>
        public WidgetWindow(WidgetManager controller, LifeViewMonoBehaviour.WidgetWindowBase nguiWidget, System.String key) :
           base(nguiWidget)
        {
            this.SetOwner(controller);
            this.SetName(key);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the blocking widgets.
        /// </summary>
        /// <value>The blocking widgets.</value>
        public short[] ComponentIds()
        {
            return this.componentIds;
        }

        /// <summary>
        /// Sets the blocking widgets.
        /// </summary>
        /// <value>The blocking widgets.</value>
        public void ComponentIds(short[] value)
        {
            this.componentIds = value;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public System.String Name()
        {
            return this.name;
        }

        /// <summary>
        /// Sets the key.
        /// </summary>
        /// <value>The key.</value>
        private void SetName(System.String value)
        {
            this.name = value;
        }

        /// <summary>
        /// Gets the window component attached to the widget's game object.
        /// </summary>
        public new Game2.IDialogueCallbacks WindowComponent()
        {

            // Looked up on first use and cached; until it is found, every call searches the game
            // object again.
            if (null == this.windowComponent) {
                this.windowComponent = ((UnityEngine.Component)base.B()).gameObject.GetComponent(typeof(Game2.IDialogueCallbacks)) as Game2.IDialogueCallbacks;

                if (null == this.windowComponent) {
                    // Thrown when the game object has no IDialogueCallbacks component.
                    throw new System.NullReferenceException(Text2.Messages2.Ju());
                }
            }

            return this.windowComponent;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is modal.
        /// </summary>
        /// <value><c>true</c> if this instance is modal; otherwise, <c>false</c>.</value>
        public System.Boolean IsInputBlocked()
        {
            // Casting to UnityEngine.Object uses Unity's null check, so a destroyed base.B()
            // reports false.
            return (UnityEngine.Object)null != (UnityEngine.Object)base.B() && base.B().IsBlockingInput;
        }

        /// <summary>
        /// Gets the component with the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the component.</typeparam>
        /// <param name="optional">if set to <c>true</c> [optional].</param>
        /// <returns>Die Komponente. Ist keine vorhanden und <paramref name="optional"/> auf <c>true</c> gesetzt,
        /// wird stattdessen <c>null</c> zurück geliefert.</returns>
        /// <exception cref="System.NullReferenceException"></exception>
        public UnityEngine.Component FindComponent<T>(System.Boolean optional = false)
        {
            UnityEngine.Component component = ((UnityEngine.Component)base.B()).gameObject.GetComponent(typeof(T));
            // With optional set, a missing component returns null instead of throwing.
            if ((UnityEngine.Object)null == (UnityEngine.Object)component && !optional) {
                throw new System.NullReferenceException(Text2.Messages2.JV() + typeof(T) + " is not added to the gameobject.");
            }

            return component;
        }

        /// <summary>
        /// The window component, as WindowComponent. The view itself is reached through the base
        /// class: ((Table<WidgetWindow, WidgetWindowBase>)window).B().
        /// </summary>
        public new Game2.IDialogueCallbacks B()
        {
            return this.WindowComponent();
        }

        public Game2.IDialogueCallbacks GetLoader()
        {
            return this.WindowComponent();
        }

        public UnityEngine.Component A<T>(System.Boolean optional = false)
        {
            return this.FindComponent<T>(optional);
        }

        public UnityEngine.Component GetRequiredComponent<T>(System.Boolean optional = false)
        {
            return this.FindComponent<T>(optional);
        }

        /// <summary>
        /// As SetAttached.
        /// </summary>
        public void B(System.Boolean attached)
        {
            this.SetAttached(attached);
        }

        /// <summary>
        /// As SetEnabled: a view handed back from the pool comes disabled (Reset).
        /// </summary>
        public void SetLoading(System.Boolean enabled)
        {
            this.SetEnabled(enabled);
        }

        /// <summary>
        /// As SetEnabled.
        /// </summary>
        public void c(System.Boolean enabled)
        {
            this.SetEnabled(enabled);
        }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public WidgetManager Owner()
        {
            return this.owner;
        }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        private void SetOwner(WidgetManager value)
        {
            this.owner = value;
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        public void StateChanged(System.EventHandler<WidgetWindow.WindowInputEventArgs> handler)
        {
            // The overload is chosen by handler type: WindowInputEventArgs handlers go to input
            // handling, EventArgs handlers to state changes. StateChanged2 removes them the same
            // way.
            this.inputHandler += handler;
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        public void StateChanged2(System.EventHandler<WidgetWindow.WindowInputEventArgs> handler)
        {
            this.inputHandler -= handler;
        }

        /// <summary>
        /// Called when [activated].
        /// </summary>
        public void StateChanged(System.EventHandler<System.EventArgs> handler)
        {
            this.stateChanged += handler;
        }

        /// <summary>
        /// Called when [activated].
        /// </summary>
        public void StateChanged2(System.EventHandler<System.EventArgs> handler)
        {
            this.stateChanged -= handler;
        }

        /// <summary>
        /// Gets the visibility of this <see cref="WidgetWindow" />.
        /// </summary>
        /// <value>The visibility.</value>
        public WidgetWindow.WindowVisibility Visibility()
        {
            // While base.B() exists its Visibility wins. The stored field is read only when
            // base.B() is null or destroyed.
            if ((UnityEngine.Object)null != (UnityEngine.Object)base.B()) {
                return base.B().Visibility;
            } else {
                return this.visibility;
            }
        }

        /// <summary>
        /// Sets the visibility of this <see cref="WidgetWindow" />.
        /// </summary>
        /// <value>The visibility.</value>
        public void Visibility(WidgetWindow.WindowVisibility value)
        {
            // Writes only the field, which the getter ignores while base.B() exists.
            this.visibility = value;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="WidgetWindow" /> has been activated.
        /// </summary>
        /// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
        public System.Boolean IsActive()
        {
            return this.isActive;
        }

        /// <summary>
        /// Sets a value indicating whether this <see cref="WidgetWindow" /> has been activated.
        /// </summary>
        /// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
        public void IsActive(System.Boolean value)
        {
            System.Boolean changed = this.isActive != value;
            this.isActive = value;

            // Assigning the current value raises nothing. Handlers receive null, not
            // EventArgs.Empty.
            if (changed && null != this.stateChanged) {
                this.stateChanged(this, null);
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if ((UnityEngine.Object)null != (UnityEngine.Object)base.B()) {
                // Destroys the whole game object, and Unity defers the destruction to the end of
                // the frame. Handlers and the owner link are left as they are.
                UnityEngine.Object.Destroy((UnityEngine.Object)(((UnityEngine.Component)base.B()).gameObject));
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public System.Object Clone()
        {
            // Copies the entire game object hierarchy, not only the component.
            UnityEngine.GameObject copy = UnityEngine.Object.Instantiate(((UnityEngine.Component)base.B()).gameObject) as UnityEngine.GameObject;

            LifeViewMonoBehaviour.WidgetWindowBase window = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.WidgetWindowBase>(copy, true);
            if ((UnityEngine.Object)null != (UnityEngine.Object)window) {
                // The copy gets the same Init call with empty arguments that instantiated assets
                // get before use.
                Life.Unity.Utility.UnityGameObjectHelper.Init(((UnityEngine.Component)window).gameObject, new object[0]);

                // The clone shares owner and name but starts unattached, with default enabled
                // flags and no handlers.
                return new WidgetWindow(this.Owner(), window, this.Name());
            } else {
                return null;
            }
        }

        /// <summary>
        /// Neu initializiert.
        /// </summary>
        protected override void SetParent(WidgetWindow parent)
        {
            // The owner is read before base.SetParent so that a change of owner can be detected
            // afterwards.
            WidgetManager previous = this.Owner();
            base.SetParent(parent);

            if (parent == null) {
                // Without a new parent, only the previous owner rebuilds.
                previous.OnPhase(WidgetManager.UpdateKind.Rebuild, new object[0]);
                return;
            }

            if (previous != null && previous != this.Owner()) {
                // When the owner changes, both the old and the new owner rebuild.
                previous.OnPhase(WidgetManager.UpdateKind.Rebuild, new object[0]);
            }

            this.Owner().OnPhase(WidgetManager.UpdateKind.Rebuild, new object[0]);
        }

        /// <summary>
        /// If <c>true</c> set the <see cref="WidgetWindow"/> as the
        /// child of its controller, otherwise detaches it from its parent.
        /// </summary>
        /// <value><c>true</c> if set; otherwise, <c>false</c>.</value>
        public virtual void SetAttached(System.Boolean attached)
        {
            // Acts only on a change: it attaches when base.A() is null and detaches when it is
            // set, so repeated calls with the same value do nothing.
            if (attached && null == base.A()) {
                this.Owner().AddChildWidget(this, base.B().TargetParent);
            } else if (!attached && null != base.A()) {
                this.Owner().DetachWidget(this);
            }
        }

        /// <summary>
        /// Sets the <c>ParentScript</c>.
        /// </summary>
        public virtual void OnActiveChanged(System.Boolean value)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the Widget has been enabled manually.
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public System.Boolean IsHidden()
        {
            // Returns the flag set by SetVisible and ApplyVisible. The window is shown only while
            // this and IsEnabled() are both true.
            return this.manuallyEnabled;
        }

        /// <summary>
        /// Sets a value indicating whether the Widget has been enabled manually.
        /// </summary>
        /// <param name="enabled"></param>
        public void SetVisible(System.Boolean enabled)
        {
            this.ApplyVisible(enabled, true);
        }

        /// <summary>
        /// Sets a value indicating whether the Widget has been enabled manually.
        /// </summary>
        /// <param name="enabled"></param>
        /// <param name="forceLock"></param>
        public void ApplyVisible(System.Boolean enabled, System.Boolean forceLock)
        {
            this.manuallyEnabled = enabled;
            // Example: SetVisible(true) while the controller has disabled the window keeps it
            // hidden.
            this.UpdateVisibility(this.IsHidden() && this.IsEnabled());
            if (forceLock) {
                // Setting the current parent again triggers an owner Rebuild. Unlike ApplyEnabled,
                // this also runs when base.A() is null.
                this.SetParent(base.A());
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Widget has been enabled from its controller
        /// and should be active in the next Widgets judgement cycle..
        /// </summary>
        public System.Boolean IsEnabled()
        {
            return this.controllerEnabled;
        }

        /// <summary>
        /// Sets a value indicating whether the Widget has been enabled from its controller.
        /// </summary>
        public void SetEnabled(System.Boolean enabled)
        {
            this.ApplyEnabled(enabled, true);
        }

        /// <summary>
        /// Sets a value indicating whether the Widget has been enabled from its controller.
        /// </summary>
        public void ApplyEnabled(System.Boolean enabled, System.Boolean forceLock)
        {
            this.controllerEnabled = enabled;
            // Same rule as ApplyVisible: both flags must be true to show the window.
            this.UpdateVisibility(enabled && this.IsHidden());
            if (forceLock && null != base.A()) {
                // The Rebuild through SetParent happens only when base.A() is set.
                this.SetParent(base.A());
            }
        }

        /// <summary>
        /// Sets the visible state and calls activate or deactivate.
        /// </summary>
        private void UpdateVisibility(System.Boolean visible)
        {
            // lastVisible starts null, so the first call always applies. Repeating the last value
            // returns early and fires no listeners.
            if (this.lastVisible.HasValue && this.lastVisible.Value == visible) {
                return;
            }

            // Recorded even when base.B() is null or destroyed, and later calls with the same
            // value then return early.
            this.lastVisible = visible;

            if ((UnityEngine.Object)null != (UnityEngine.Object)base.B()) {
                // A RemainsVisible window is only switched on when it is inactive, and it is never
                // switched off here.
                if (!base.B().RemainsVisible) {
                    Life.Unity.Utility.UnityUIHelper.SetActive(((UnityEngine.Component)base.B()).gameObject, visible);
                } else if (!((UnityEngine.Component)base.B()).gameObject.activeSelf) {
                    Life.Unity.Utility.UnityUIHelper.SetActive(((UnityEngine.Component)base.B()).gameObject, visible);
                }

                if (visible) {
                    foreach (LifeViewMonoBehaviour.WidgetWindowListenerBase listener in base.B().OnActivate) {
                        // The flag passed is true unless RemainsVisible is set. WindowComponent()
                        // throws in both loops if the component is missing, but only when
                        // listeners exist.
                        listener.Activate(this.WindowComponent().a(), !base.B().RemainsVisible);
                    }
                } else {
                    foreach (LifeViewMonoBehaviour.WidgetWindowListenerBase listener in base.B().OnDeactivate) {
                        listener.Deactivate2(this.WindowComponent().a(), !base.B().RemainsVisible);
                    }
                }
            }
        }

        /// <summary>
        /// Findet den Key.
        /// </summary>
        public WidgetWindow FindChild(System.String key)
        {
            // Null or empty keys return null without searching.
            if (System.String.IsNullOrEmpty(key) || null == base.a()) {
                return null;
            }

            // Children with a null or empty name never match, and the comparison is ordinal and
            // case-sensitive.
            WidgetWindow found = base.a().Find(x => !System.String.IsNullOrEmpty(x.Name()) && x.Name().Equals(key));
            if (null == found) {
                // Nachschauen in sub Nodes
                foreach (WidgetWindow child in base.a()) {
                    // Direct children are checked before going deeper. Subtrees are then searched
                    // in child order, and the first hit wins.
                    found = child.FindChild(key);
                    if (null != found) {
                        return found;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <returns><c>true</c> if this instance has been handeled.</returns>
        public virtual System.Boolean HandleInput(TutorialSteps.TapDetector input, System.Single elapsed)
        {
            WidgetWindow.WindowInputEventArgs args = new WidgetWindow.WindowInputEventArgs(input, elapsed);
            // Handlers run first and may mark the input handled.
            if (null != this.inputHandler) {
                this.inputHandler(this, args);
            }

            if ((UnityEngine.Object)null != (UnityEngine.Object)base.B() && base.B().IsBlockingInput) {
                // A blocking window always consumes the input, whatever the handlers did.
                args.MarkHandled();
            }

            return args.IsHandled();
        }

        /// <summary>
        /// Freigibt die Ressourcen.
        /// </summary>
        public void Reset()
        {
            // Handlers are dropped first, so subscribers get nothing from the teardown below.
            this.inputHandler = null;
            this.stateChanged = null;


            // Throws if the game object has no IDialogueCallbacks component.
            this.WindowComponent().B();
            // With forceLock false, the window is hidden without triggering an owner Rebuild here.
            this.ApplyEnabled(false, false);
            this.SetAttached(false);
            // Handed to the owner only after it has been detached.
            this.Owner().MoveToIdle(this);
        }

        /// <summary>
        /// Klasse zur Übergabe der Parameter
        /// </summary>
        public class WindowInputEventArgs : System.EventArgs
        {
            private TutorialSteps.TapDetector input;
            private System.Single value;
            private System.Boolean handled;

            /// <summary>
            /// Initializes a new instance of the <see cref="WidgetWindow.WindowInputEventArgs" /> class.
            /// </summary>
            public WindowInputEventArgs(TutorialSteps.TapDetector input, System.Single value)
            {
                this.SetInput(input);
                this.SetValue(value);
                // Starts unhandled. MarkHandled is the only public way to change this, and it can
                // only set it.
                this.SetHandled(false);
            }

            /// <summary>
            /// Gets or sets the input engine.
            /// </summary>
            /// <value>The input engine.</value>
            public TutorialSteps.TapDetector Input()
            {
                return this.input;
            }

            /// <summary>
            /// Gets or sets the input engine.
            /// </summary>
            /// <value>The input engine.</value>
            private void SetInput(TutorialSteps.TapDetector input)
            {
                this.input = input;
            }

            /// <summary>
            /// Gets or sets the elapsed time.
            /// </summary>
            /// <value>The elapsed time.</value>
            public System.Single Value()
            {
                return this.value;
            }

            /// <summary>
            /// Gets or sets the elapsed time.
            /// </summary>
            /// <value>The elapsed time.</value>
            private void SetValue(System.Single value)
            {
                this.value = value;
            }

            /// <summary>
            /// Determines whether [is handled].
            /// </summary>
            /// <value><c>true</c> if [is handled]; otherwise, <c>false</c>.</value>
            public System.Boolean IsHandled()
            {
                return this.handled;
            }

            /// <summary>
            /// Determines whether [is handled].
            /// </summary>
            /// <value><c>true</c> if [is handled]; otherwise, <c>false</c>.</value>
            private void SetHandled(System.Boolean handled)
            {
                this.handled = handled;
            }

            /// <summary>
            /// Sets the handled.
            /// </summary>
            public void MarkHandled()
            {
                this.SetHandled(true);
            }
        }

        /// <summary>
        /// Enum WindowVisibility
        /// </summary>
        public enum WindowVisibility
        {
            Visible = 0,

            /// <summary>
            /// Default shares 0 with Visible, so the two compare equal and ToString on 0 may return
            /// either name.
            /// </summary>
            Default = 0,

            Hidden = 1,

            Collapsed = 2,
        }

        #endregion Methods
    }
}
