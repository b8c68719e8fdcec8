/*
 * Fills a progress sprite every frame from the state of a tile object. ReadProgressDataSet stores
 * the model, the same object viewed as a TimedNode, and the presenter. Update reads GetTotalBytes
 * from the presenter's context and picks one of three ratio calculations from the model's GetNode
 * value. ISelectable.B empties the fill, and the bind and unbind mappings do nothing.
 */
using System.Linq;
using System.Reflection;

using AnimationData;
using App.Actions;
using Configuration;
using Core;
using Game2;
using Life.Unity.Model;
using Nodes;

using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class ProgressFilledSpriteDisplayObjectBase : LifeViewMonoBehaviour.TileObjectDisplayObjectBase, IDataBindable, IDialogueTriggers, ISelectable
	{
		/// <summary>
		/// The progres indicator.
		/// </summary>
		public UISprite ProgressIndicator;
		/// <summary>
		/// The object repository.
		/// </summary>
		private ContactPresenter dataSource;
		/// <summary>
		/// The model.
		/// </summary>
		private MapItem targetModel;
		
		/// <summary>
		/// The progress calculator.
		/// </summary>
		private TimedNode progressCalculator;

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public new void GetBounds()
		{
			// A fill of 0 empties the sprite, but the next Update replaces it while a model is set
			// and its node value matches a case.
			this.ProgressIndicator.fillAmount = 0;
		}
		
		/// <summary>
		/// Handles the load content complete callback.
		/// </summary>
		public new void GetPosition()
		{
		}

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public new void GetHeading()
		{
		}

		/// <summary>
		/// On Selected.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void OnSelected(Transform selectedObject)
		{
		}

		void IDataBindable.A() { this.GetPosition(); }
		void IDataBindable.a() { this.GetHeading(); }
		void ISelectable.B() { this.GetBounds(); }
		void IDialogueTriggers.A(ViewCustomDataSet data) { this.ReadProgressDataSet(data); }

		/// <summary>
		/// Handle the specified dataBundle.
		/// </summary>
		/// <param name="dataBundle">Data bundle.</param>
		public void ReadProgressDataSet(ViewCustomDataSet dataBundle)
		{
			if(!dataBundle.Contains(Text2.Messages2.TileObjectKey()))
			{
				throw new System.Exception(this.GetType().Name + Text2.Messages2.MissingProgressObjectMessage());
			}
			if(!dataBundle.Contains(Text2.Messages2.FeedManagerKey()))
			{
				throw new System.Exception(this.GetType().Name + Text2.Messages2.MissingFeedManagerMessage());
			}
			this.targetModel = dataBundle[Text2.Messages2.TileObjectKey()] as MapItem;
			// Casting through object lets as try an unrelated type, giving null when the model is
			// not a TimedNode, and the COLLECTABLE branch relies on that view.
			this.progressCalculator = (object)this.targetModel as TimedNode;
			this.dataSource = dataBundle[Text2.Messages2.FeedManagerKey()] as ContactPresenter;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
			// Until ReadProgressDataSet has assigned a model, Update does nothing and the fill
			// keeps its last value.
			if(null == this.targetModel)
			{
				return;
			}

			// Node values other than the three cases leave the fill unchanged.
			switch(this.targetModel.GetNode())
			{
				case ErrorCode.COLLECTABLE:
				{
					// The explicit cast to TrackerBase throws InvalidCastException if the
					// presenter is not one. COLLECTABLE asks the TimedNode view, REFILLABLE the
					// model's SetValue and BATTLEABLE FractionAt, all with the same total.
					float ratio = this.progressCalculator.SetValue(((TrackerBase)this.dataSource).Context().GetTotalBytes());
					// The returned ratio goes straight into fillAmount, with no clamping here.
					this.ProgressIndicator.fillAmount = ratio;
					break;
				}
				case ErrorCode.REFILLABLE:
				{
					float ratio = this.targetModel.SetValue(((TrackerBase)this.dataSource).Context().GetTotalBytes());
					this.ProgressIndicator.fillAmount = ratio;
					break;
				}
				case ErrorCode.BATTLEABLE:
				{
					float ratio = this.targetModel.FractionAt(((TrackerBase)this.dataSource).Context().GetTotalBytes());
					this.ProgressIndicator.fillAmount = ratio;
					break;
				}
			}

			return;
		}
	}
}
