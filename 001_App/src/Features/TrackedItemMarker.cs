using App.Actions;
using App.Threading;
using Hud;
using Logging;
using Nodes;
using Text2;

using System;

namespace Features {
	/// ====================================================================================================================
	/// <summary> Marker data for a tracked item. </summary>
	/// ====================================================================================================================
	public sealed class TrackedItemMarker : DataModel<TrackedItemMarker> {
		public   EntityBase			Target;
	}

	public sealed class TrackedItemFlag : DataModel<TrackedItemFlag> {
		public   EntityBase			Target;
	}

	/// ====================================================================================================================
	/// <summary> Label data for a tracked item. </summary>
	/// ====================================================================================================================
	public sealed class TrackedItemLabel : DataModel<TrackedItemLabel> {
		public   string				Label;
		public   EntityBase			Target;
	}

	/// ====================================================================================================================
	/// <summary> Shows the more-apps page once for a matching event. </summary>
	/// ====================================================================================================================
	internal sealed class ResponseGuard : ViewMediator<ResponseGuard> {
		#region Constructors

		/// ========================================================================================================
		/// <summary>	Constructor. </summary>
		///
		/// <param name="o">	The ad service. </param>
		/// ========================================================================================================
		public ResponseGuard( ChartboostAds o )
		{
			// The ad callbacks added in Activate reference this guard until GetContext removes
			// them.
			ads = o;
		}

		#endregion // Constructors

		#region Methods

		/// ========================================================================================================
		/// <summary>	Subscribes to the event and the ad callbacks. </summary>
		/// ========================================================================================================
		public override void Activate( )
		{
			((Context<ResponseGuard>)this).B().Attach( this, EventKey<EventPayload>.BCc );
			// These two registrations must stay paired with the removals in GetContext. Otherwise
			// the ad service keeps calling into a detached guard.
			ads.MoreAppsClosed += OnMoreAppsClosed;
			ads.MoreAppsDismissed += OnMoreAppsDismissed;
		}

		/// ========================================================================================================
		/// <summary>	Removes the ad callbacks. </summary>
		/// ========================================================================================================
		public override void GetContext( )
		{
			ads.MoreAppsClosed -= OnMoreAppsClosed;
			ads.MoreAppsDismissed -= OnMoreAppsDismissed;
		}

		/// ========================================================================================================
		/// <summary>	Responds to a message. </summary>
		///
		/// <param name="o">	The message. </param>
		/// ========================================================================================================
		public override void HandleMessage( IMessage o )
		{
			// Routing is by the message's key.
			if ( EventKey<EventPayload>.BCc == ( (IMessage)o ).GetKey() )
			{
				// This relies on messages with this key being EventPayload. `as` would give null
				// and datum.Name would then throw.
				var datum = o as EventPayload;

				// isShowing keeps a second matching event from reopening the page while it is
				// still up. string.Equals here is ordinal and accepts null.
				if ( string.Equals( readback, datum.Name ) && !isShowing )
				{
					ShowMoreApps();
				}
			}
		}

		/// ========================================================================================================
		/// <summary>	Shows the more-apps page. </summary>
		/// ========================================================================================================
		private void ShowMoreApps( )
		{
			// The flag is set before the call, so a matching event that arrives while the page
			// opens is ignored.
			isShowing = true;
			ads.ShowMoreApps( Ht.Xo );
		}

		/// ========================================================================================================
		/// <summary>	Called when the more-apps page was closed. </summary>
		///
		/// <param name="o">	The location. </param>
		/// ========================================================================================================
		private void OnMoreAppsClosed( Ht o ) { isShowing = false; }

		/// ========================================================================================================
		/// <summary>	Called when the more-apps page was dismissed. </summary>
		///
		/// <param name="o">	The location. </param>
		/// ========================================================================================================
		private void OnMoreAppsDismissed( Ht o ) { isShowing = false; }

		#endregion // Methods

		#region Fields

		private ChartboostAds		ads;
		private bool				isShowing;
		/// <summary>
		/// Read once per instance at construction.
		/// </summary>
		private readonly string		readback = Messages2.gW();

		#endregion // Fields
	}
}
