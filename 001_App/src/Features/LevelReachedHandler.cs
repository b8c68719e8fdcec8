using App.Actions;
using App.Threading;
using Configuration;
using Core;
using Logging;
using Nodes;
using Text2;

using System;

namespace Features {
	/// ====================================================================================================================
	/// <summary>	Reports reaching a level to the tracker. </summary>
	/// ====================================================================================================================
	public sealed class LevelReachedHandler : ViewMediator<LevelReachedHandler> {
		#region Constants

		private const uint					TargetIndex = 5205u;
		private const string				LevelFormat = "Level {0}";

		#endregion // Constants

		#region Fields

		private readonly MatTracker			tracker;
		private readonly bool				trackTicks;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LevelReachedHandler" /> class.
		/// </summary>
		/// <param name="o">The tracker.</param>
		/// <param name="p">if set to <c>true</c> tick changes are tracked too.</param>
		public LevelReachedHandler( MatTracker o, bool p = false )
			: base()
		{
			// Fails at construction instead of on the first tracked message.
			if ( null == o ) {
				throw new ArgumentNullException( Messages2.gx() );
			}

			tracker = o;
			trackTicks = p;

		}

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Attach this View.
		/// </summary>
		public override void Activate() { ((Context<LevelReachedHandler>)this).B().Attach( this, EventKey<ElementStyled>.BCc );
								   // TicksSet is subscribed only when trackTicks is set. Otherwise
								   // the second branch below never runs.
								   if ( trackTicks ) { ((Context<LevelReachedHandler>)this).B().Attach( this, EventKey<TicksSet>.BCc ); } }

		/// <summary>
		/// Responds to a message.
		/// </summary>
		/// <param name="o">The message.</param>
		public override void HandleMessage( IMessage o ) {
			if ( EventKey<ElementStyled>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as ElementStyled;
				// Reported only for elements of kind ii or ij whose Index equals TargetIndex.
				if ( ( datum.Element.GetKind() == Quality.ii
					|| Quality.ij == datum.Element.GetKind() )
					&& ( (Sessions.MessageBase)datum.Element ).Index == TargetIndex ) {
						tracker.MeasureDefaultAction();
					}
			}
			else if ( EventKey<TicksSet>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as TicksSet;
				// Only values below 6 are reported, each formatted into the message. 6 and above
				// are ignored.
				if ( datum.Ticks < 6L ) {
					tracker.MeasureAction( string.Format( Messages2.gY(), datum.Ticks ), null );
				}
			}
		}
		#endregion // Methods
	}
}
