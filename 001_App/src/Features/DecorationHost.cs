using App.Actions;
using App.Scenery;
using App.Scenes;
using App.Threading;
using Configuration;
using Logging;
using Nodes;

using Views;

using System;

namespace Features {
	/// ====================================================================================================================
	/// <summary>	Addressable decorative Game Object view. </summary>
	/// ====================================================================================================================
    public sealed class DecorationHost : ViewMediator<DecorationHost> {
		#region Fields

		/// <summary>
		/// Called with this mediator as the session on every Refreshed.
		/// </summary>
		private readonly Func<ISession, DecorationSpawner>	factory;
		private DecorationSpawner							spawner;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DecorationHost" /> class.
		/// </summary>
		/// <param name="o">The Func.</param>
        public DecorationHost( Func<ISession, DecorationSpawner> o)
            : base()
        { factory = o; }

		#endregion // Constructors

		#region Methods

        /// <summary>
        /// Called when [attach].
        /// </summary>
        public override void Activate()
        {
			((Context<DecorationHost>)this).B().Attach( this, EventKey<Refreshed>.BCc );
		}

        /// <summary>
        /// Event for whenever a message is bubbling up through the model.
        /// </summary>
        /// <param name="o">The message.</param>
        public override void HandleMessage( IMessage o )
        {
			if ( EventKey<Refreshed>.BCc == ( (IMessage)o ).GetKey() )
			{
				// Each Refreshed builds a new spawner in place of the last one, whose load is
				// released. Every spawner starts its own asset load in its constructor.
				if ( null != spawner ) {
					spawner.Release();
				}
				spawner = factory.Invoke(this);
			}
        }

		/// <summary>
		/// Notifies the listeners.
		/// </summary>
		public override void GetSettings()
		{
			// Attach-time setup is only notifying listeners. The spawner is not created until the
			// first Refreshed.
			NotifyListeners();
		}
		
		public override void GetContext()
		{
			if ( null != spawner ) {
				spawner.Release();
				spawner = null;
			}
		}

		/// <summary>
		/// Releases the relay unless it is empty.
		/// </summary>
		/// <param name="o">The o.</param>
		private void ReleaseRelay( Relay o ) {
			// Release is called only on a relay that is not empty.
			if ( !o.IsEmpty ) {
				o.Release();
			}
		}
		#endregion // Methods
    }
}
