/*
 * Reacts to purchase status messages according to the exit mode chosen at construction. A
 * GroupAssigned whose kind is neither lK nor lk, or a StatusChanged with any status other than lK,
 * lk or lM, goes to HandleExit, which does nothing in Stay mode, always shows the exit dialogue in
 * Leave mode, and in Prompt mode shows the exit dialogue for an empty detail or an alert carrying
 * the detail text otherwise. A StatusChanged of lK instead queues recovery items and then shows a
 * prompt. Dialogues are shown by dispatching a SceneRequest that wraps a DataWidget.
 */
using AnimationData;
using App.Actions;
using App.Threading;
using Archive;
using Commands;
using Configuration;
using Handlers;
using Hud;
using Logging;
using Nodes;
using Text2;

using System.Collections.Generic;

namespace Features {
	/// ====================================================================================================================
	/// <summary>	Abrupt termination view. </summary>
	/// ====================================================================================================================
	public sealed class ExitNavigator : ViewMediator<ExitNavigator> {
		#region Fields

		/// <summary>
		/// Read only by HandleExit; with the default Stay, every exit path ends without showing
		/// anything.
		/// </summary>
		private ExitMode		mode;

		#endregion // Fields

		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ExitNavigator" /> class.
		/// </summary>
		/// <param name="o">The exit mode.</param>
		public ExitNavigator( ExitMode o = ExitMode.Stay )
			: base()
		{
			mode = o;
		}

		#endregion // Constructors

		#region Methods

		/// ====================================================================================================================
		/// <summary>	Subscribes to the messages of interest. </summary>
		/// ====================================================================================================================
		public override void Activate() { ((Context<ExitNavigator>)this).B().Attach( this,	EventKey<GroupAssigned>.BCc,
												EventKey<StatusChanged>.BCc ); }

		/// ====================================================================================================================
		/// <summary>	Responds to a message. </summary>
		///
		/// <param name="o">	The message. </param>
		/// ====================================================================================================================
		public override void HandleMessage( IMessage o ) {
			// Messages are routed by comparing their key with each subscribed event key, so only
			// the two keys attached in Activate can match.
			if ( EventKey<GroupAssigned>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as GroupAssigned;

				// Only the kinds lK and lk pass quietly; any other kind calls HandleExit with an
				// empty detail, so in Prompt mode it always leads to the exit dialogue rather than
				// the alert.
				if ( PurchaseStatus.lK != datum.Kind && PurchaseStatus.lk != datum.Kind ) {
					HandleExit( "" );

					return;
				}
			}
			else if ( EventKey<StatusChanged>.BCc == ( (IMessage)o ).GetKey() ) {
				var datum = o as StatusChanged;

				var status = datum.Status;

				// The items are queued before the prompt is dispatched, so the AddItemsCommand is
				// already sent when the prompt appears.
				if ( status == PurchaseStatus.lK ) {
					QueueRecoveryItems();
					ShowPrompt();

					return;
				}
				else if ( status == PurchaseStatus.lk ) {
					// Do nothing
				}
				else if ( status == PurchaseStatus.lM ) {
					// lM returns with no action, just as lk falls through with none.
					return;
				}
				else {
					// Every status not listed above carries its detail into HandleExit; in Prompt
					// mode a non-empty detail shows the alert with that text.
					HandleExit( datum.Detail );
				}
			}
		}

		/// ========================================================================================================
		/// <summary>	Queues the recovery items. </summary>
		/// ========================================================================================================
		private void QueueRecoveryItems() {
			((Context<ExitNavigator>)this).b().A( new AddItemsCommand() { Entries = new List<MappedEntry>() { ((TrackerBase)GetName()).Store().Section6().Find( 8322u ) } } );
		}

		/// ========================================================================================================
		/// <summary>	Puts a prompt on the dialogue stack. </summary>
		/// ========================================================================================================
		private void ShowPrompt() {
			var viewMenu = new SceneRequest( new DataWidget( this, GetName()
													   , Messages2.gy()
													   , Messages2.gZ()
													   , Messages2.gz()
													   , Messages2.HA(), Messages2.Ha() ), this, null );

			((Dispatcher)((Context<ExitNavigator>)this).B()).A( viewMenu );
		}

		/// <summary>
		/// Handles an exit according to the mode.
		/// </summary>
		/// <param name="p">The detail message.</param>
		private void HandleExit( string p ) {
			// The default branch covers Stay and any value outside the three declared members.
			switch ( mode ) {
			default:
				return;
			case ExitMode.Leave:
				ShowExitDialogue();
				break;
			case ExitMode.Prompt:
				// Example: in Prompt mode a GroupAssigned always passes an empty detail here and
				// gets the exit dialogue, while a StatusChanged with a detail gets the alert.
				if ( string.IsNullOrEmpty( p ) ) {
					ShowExitDialogue();
				}
				else {
					// The alert reuses the localized HB and gz strings that the exit dialogue
					// passes as keys, and it is shown directly instead of going through the
					// dispatcher.
					new EtceteraAlert( ((TrackerBase)GetName()).Cache().Localize( Messages2.HB() ), p, ((TrackerBase)GetName()).Cache().Localize( Messages2.gz() ), null ).Show();
				}
				break;
			}
		}

		/// ====================================================================================================================
		/// <summary>	Puts the exit dialogue on the dialogue stack. </summary>
		/// ====================================================================================================================
		private void ShowExitDialogue() {
			var viewMenu = new SceneRequest( new DataWidget( this, GetName()
													   , Messages2.HB()
													   , Messages2.Hb()
													   , Messages2.gz()
													   , Messages2.HA(), Messages2.fV() ), this, null );

			((Dispatcher)((Context<ExitNavigator>)this).B()).A( viewMenu );
		}

		#endregion // Methods

		#region Types

		/// <summary>
		/// Stay is 0, so an unset or default value leaves every exit silent.
		/// </summary>
		public enum ExitMode {
			Stay = 0,
			Prompt = 1,
			Leave = 2,
		}

		#endregion // Types
	}
}
