/*
 * Switches a monster display into its feed animation while a watched tile object is present, and
 * back to idle on unbind. ReadMonsterDataSet stores the tile object and a ContactPresenter, so it
 * has to run before the bind calls, which both dereference that presenter. Binding checks that the
 * presenter's context holds the model, subscribes HandleFeedEvent and sets FEED at once; every
 * later event sets FEED again. Unbinding removes the subscription and sets IDLE.
 */
using System;
using System.Linq;
using System.Reflection;

using App.Actions;
using Game2;
using Handlers;
using Life.Unity.Model;
using Nodes;

using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class MonsterSpriteFeedDisplayObjectBase : LifeViewMonoBehaviour.TileObjectDisplayObjectBase, IDataBindable, IDialogueTriggers, ISelectable
	{
		/// <summary>
		/// The object repository.
		/// </summary>
		private ContactPresenter dataSource;
		
		/// <summary>
		/// The model.
		/// </summary>
		private MapItem targetModel;

		/// <summary>
		/// Handles the load content complete callback.
		/// </summary>
		public new void GetBounds()
		{
		}
		
		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public new void GetPosition()
		{
			// If the context does not hold the model, nothing is subscribed and the animation
			// state is left as it is.
			if(!this.dataSource.Context().Contains(this.targetModel))
			{
				return;
			}
			
			// From here on, each notification for this model sets FEED again through
			// HandleFeedEvent.
			this.dataSource.Context().Watch(this.targetModel, this.HandleFeedEvent);
			this.PlayFeed();
		}
		
		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public new void GetHeading()
		{
			if(!this.dataSource.Context().Contains(this.targetModel))
			{
				return;
			}
			
			// This undoes the Watch call made on bind, using the same handler method.
			this.dataSource.Context().ClearWatchers(this.targetModel, this.HandleFeedEvent);
			
			ButterflyBody displayObject = this.dataSource.Context().Fetch(this.targetModel);
			// The monster component is searched for under the transform of whatever display object
			// the context returns for the model.
			LifeViewMonoBehaviour.TileObjectMonsterDisplayObjectBase component = Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<LifeViewMonoBehaviour.TileObjectMonsterDisplayObjectBase>(displayObject.GetTransform(), true);
			component.SetState(LifeViewMonoBehaviour.TileObjectMonsterDisplayObjectBase.State.IDLE);
		}

		/// <summary>
		/// On Selected.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void OnSelected(Transform selectedObject)
		{
		}

		/// <summary>
		/// These explicit mappings are how the hiding void methods run: ButterflyBody calls on the
		/// base class still reach the base GetPosition, GetHeading and GetBounds.
		/// </summary>
		void IDataBindable.A() { this.GetPosition(); }
		void IDataBindable.a() { this.GetHeading(); }
		void ISelectable.B() { this.GetBounds(); }
		void IDialogueTriggers.A(ViewCustomDataSet data) { this.ReadMonsterDataSet(data); }

		/// <summary>
		/// Handle the specified dataBundle.
		/// </summary>
		/// <param name="dataBundle">Data bundle.</param>
		public void ReadMonsterDataSet(ViewCustomDataSet dataBundle)
		{
			// Both keys are checked before anything is assigned, so a bundle missing either one
			// throws and leaves the fields as they were.
			if(!dataBundle.Contains(Text2.Messages2.TileObjectKey()))
			{
				throw new Exception(this.GetType().Name + Text2.Messages2.MissingTileObjectMessage());
			}
			if(!dataBundle.Contains(Text2.Messages2.FeedManagerKey()))
			{
				throw new Exception(this.GetType().Name + Text2.Messages2.MissingFeedManagerMessage());
			}
			// The checks only test whether the key exists: a value of another type gives null
			// through as, without an exception.
			this.targetModel = dataBundle[Text2.Messages2.TileObjectKey()] as MapItem;
			this.dataSource = dataBundle[Text2.Messages2.FeedManagerKey()] as ContactPresenter;
		}
		
		/// <summary>
		/// On the instance show ready.
		/// </summary>
		private void HandleFeedEvent(QuantifiedNode target, ButterflyBody instance)
		{
			// The event arguments are ignored, and the display object is fetched fresh on each
			// call.
			this.PlayFeed();
		}
		
		/// <summary>
		/// Transits from the idle to feed.
		/// </summary>
		private void PlayFeed()
		{
			ButterflyBody displayObject = this.dataSource.Context().Fetch(this.targetModel);
			LifeViewMonoBehaviour.TileObjectMonsterDisplayObjectBase component = Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<LifeViewMonoBehaviour.TileObjectMonsterDisplayObjectBase>(displayObject.GetTransform(), true);
			component.SetState(LifeViewMonoBehaviour.TileObjectMonsterDisplayObjectBase.State.FEED);
		}
	}
}
