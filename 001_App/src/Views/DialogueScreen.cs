/*
 * Presents a ResultBatch as a dialogue with one DialogueOfferMediator per unit in the batch,
 * created in the constructor before the view loads. When the view is ready, each mediator builds
 * its offer view inside the dialogue's repositioning grid. A placeholder property reports the
 * batch's remaining seconds. base.View().c is called with false on ready and with true after the
 * first load completes. Dispose releases the mediators and the batch before the base dispose.
 */
using App.Actions;
using Configuration;
using Core;
using Features;
using static LifeViewMonoBehaviour;
using Life.Unity.Utility;
using Nodes;
using Text2;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace Views {
	/// ====================================================================================================================
	/// <summary>	A timed message dialogue. </summary>
	/// ====================================================================================================================
	public sealed class DialogueScreen : WidgetBase {
		#region Fields

		private DialogueBase		dialogue;
		/// <summary>
		/// Keyed by unit, so a unit that appears twice in the batch makes Add throw an
		/// ArgumentException.
		/// </summary>
		private Dictionary<Unit, DialogueOfferMediator>	offers = new Dictionary<Unit, DialogueOfferMediator>();

		#endregion // Fields

		#region Properties

		/// <summary>
		/// Hides the base View(); code that needs the widget's own view calls base.View()
		/// explicitly.
		/// </summary>
		public new ResultBatch		View( ) 		{ return batch; } private void SetBatch( ResultBatch o ){ batch = o; }
		private ResultBatch			batch;

		#endregion // Properties

		#region Constructors

		/// ========================================================================================================
		/// <summary>	Constructor. </summary>
		///
		/// <param name="o">	   	The Controller. </param>
		/// <param name="p">   	The Prefab key. </param>
		/// <param name="q">   	The result batch. </param>
		/// ========================================================================================================
		public DialogueScreen( ContactPresenter o, string p, ResultBatch q )
			: base( o )
		{
			// Must come first, since the loop below reads the batch through View().
			SetBatch( q );

			foreach( Unit datum in View().GetItems() )
			{
				offers.Add( datum, new DialogueOfferMediator(q, datum) );
			}

			// Loading comes last, so every mediator exists before NotifyReady creates their views.
			LoadView( p );
		}

		#endregion // Constructors

		#region Destructors

		/// ================================================================================================================
		/// <summary>	Releases the resources used by the Dialogue. </summary>
		/// ================================================================================================================
		public override void Dispose( )
		{
			foreach( var battler in offers.Values )
			{
				battler.Dispose();
			}
			offers.Clear();
			// The dictionary is null after this, so NotifyReady must not run after Dispose.
			offers = null;

			SetBatch( null );

			base.Dispose();
		}

		#endregion // Destructors

		#region Methods

		/// ================================================================================================================
		/// <summary>	Sets up the dialogue once its view is ready. </summary>
		/// ================================================================================================================
		protected override void NotifyReady( )
		{
			base.View().c( false );
			base.View().B( true );

			dialogue = (base.View().B() as DialogueBase);

			// Without a grid no offer views are created, yet the mediators still exist and are
			// disposed later.
			var grid = (dialogue as Component).FindComponentRecursively<UIRepositionGrid>( true );
			if (null != grid) {
				var uiPrefab = grid.FindComponent<UIPrefab>( true );
				UnityUIHelper.HidePrefabs(uiPrefab.Prefabs);

				int count = 0;
				foreach (var battler in offers.Values) {
					// Names are formatted from a running index 0, 1, 2, … in the dictionary's
					// enumeration order.
					battler.CreateView(grid.gameObject, uiPrefab.GetPrefab(Messages2.aCq()), string.Format(Messages2.Gz(), count++));
					dialogue.GetChildDialogues().Add( battler.OfferView );
					battler.OfferView.gameObject.SetActive(true);
				}
			}

			dialogue.GetPropertyBag().SetValue( Messages2.VK(), PlaceholderExtensions.ToPlaceholder( this, (Func<object, object>)GetRemainingSeconds ) );

			base.View().B().OnLoadComplete += HandleLoadComplete;
			base.View().B().A( scope );

			base.NotifyReady( );
		}

		/// ================================================================================================================
		/// <summary>	Called when the view has finished loading. </summary>
		///
		/// <param name="o">	Source of the event. </param>
		/// <param name="p">	Event information. </param>
		/// ================================================================================================================
		private void HandleLoadComplete( object o, EventArgs p )
		{
			// Unsubscribing first makes this handler run once per NotifyReady.
			base.View().B().OnLoadComplete -= HandleLoadComplete;
			base.View().c( true );
		}

		/// ================================================================================================================
		/// <summary>	Gets the remaining time in seconds. </summary>
		/// ================================================================================================================
		private object GetRemainingSeconds( object o )
		{
			var seconds = ( (TrackerBase)scope ).Context().GetTotalBytes();
			// The cast truncates: for example, 25,000,000 remaining ticks give 2.5 seconds, which
			// becomes 2.
			return (long)(TimeSpan.FromTicks( View().GetRemainingTicks( seconds ) )).TotalSeconds;
		}
		#endregion // Methods
	}
}
