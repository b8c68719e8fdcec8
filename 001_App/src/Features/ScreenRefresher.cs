using AnimationData;
using App.Actions;
using App.Threading;
using App.Views;
using Archive;
using Nodes;

namespace Features {
    /// <summary>
    /// Keeps PreviewOverlay in step with the tracked items. It reloads on ItemCleared or
    /// SceneStateMarkerB and hides on SceneStateMarkerA.
    /// </summary>
    public sealed class ScreenRefresher : ViewMediator<ScreenRefresher> {
		#region Fields

		private PreviewOverlay		overlay;
		private SecondaryItem		root;

		#endregion // Fields

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenRefresher" /> class.
        /// </summary>
        /// <param name="o">The overlay.</param>
        public ScreenRefresher( PreviewOverlay o )
            :base()
        {
            overlay = o;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the tracked root item.
        /// </summary>
        /// <returns></returns>
        public SecondaryItem GetTransform(){ return root; }

        /// <summary>
        /// Sets the tracked root item.
        /// </summary>
        /// <param name="o">The o.</param>
        private void SetRoot( SecondaryItem o ){ root = o; }
		
		#endregion // Properties
        
        #region Methods
        /// ====================================================================================================================
        /// <summary>	Called when this model is attached. </summary>
        /// ====================================================================================================================
        public override void Activate() {
			// The root is read here and read again on every ItemCleared, rather than kept from
			// activation.
			SetRoot( ((Context<ScreenRefresher>)this).a().A<TrackedItems>().Root() );

			// Message we want to receive
			((Context<ScreenRefresher>)this).B().Attach( this, EventKey<ItemCleared>.BCc,
								    EventKey<SceneStateMarkerB>.BCc,
								    EventKey<SceneStateMarkerA>.BCc );
		}

        /// <summary>
        /// Event for whenever a message is bubbling up through the model.
        /// </summary>
        /// <param name="o">The message.</param>
        public override void HandleMessage(IMessage o)
        {
            // Messages are matched by runtime type here, not by comparing envelope keys.
            if ( o is ItemCleared )
            {
                SetRoot( ((Context<ScreenRefresher>)this).a().A<TrackedItems>().Root() );
				// The root is refreshed before LoadMaterial, so the load starts with the current
				// root.
				overlay.LoadMaterial( GetTransform() );
			}
			else if ( o is SceneStateMarkerB )
			{
				overlay.LoadMaterial( GetTransform() );
			}
			else if ( o is SceneStateMarkerA )
			{
				overlay.HideOverlays( );
			}
        }

		/// <summary>
		/// Called when detached.
		/// </summary>
        public override void GetSettings()
        {
        }
		#endregion
    }
}
