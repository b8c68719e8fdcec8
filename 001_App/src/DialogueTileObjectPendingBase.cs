/*
 * Shows a map item's pending work with a progress value and a remaining-time label. Popup selects
 * whether that work is constructing, destructing or repairing. Show stores the items and sets a
 * placeholder under a label key, which GetRemainingSeconds resolves. GetPropertyBag returns the
 * progress from the content item at the context's GetTotalBytes value.
 */
using Core;
using System;
using System.Collections.Generic;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueTileObjectPendingBase : ApplicationViewMonoBehaviour.DialogueTileObjectBase
	{
		/// <summary>
		/// Set in the inspector. It picks the time field used by GetRemainingSeconds and the
		/// progress method used by GetPropertyBag.
		/// </summary>
		public ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType Popup;

		protected DialogueTileObjectPendingBase()
		{
		}

		public override void AssignFacade(global::App.Actions.ContactPresenter state)
		{
			// The required-component lookup runs before the base setup, and ProcessChildren comes
			// after RaiseLoadStarted.
			base.GetRequiredComponent(true);
			base.AssignFacade(state);
			this.RaiseLoadStarted();
			this.ProcessChildren();
		}

		public override void Show(IEnumerable<global::Nodes.MapItem> o)
		{
			base.Show(o);
			((LifeViewMonoBehaviour.DialogueBase)this).GetPropertyBag().SetValue(global::Text2.Messages2.VK(), (object)global::Core.PlaceholderExtensions.ToPlaceholder((object)global::Algorithms.Enumerables.c<global::Nodes.MapItem>(o), new global::System.Func<object, object>(this.GetRemainingSeconds)));
		}

		protected override float GetPropertyBag()
		{
			switch (this.Popup)
			{
			case ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType.Constructing:
				return this.GetContentItems().SetValue(((global::Configuration.TrackerBase) this.GetFacade()).Context().GetTotalBytes());
			case ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType.Destructing:
				return this.GetContentItems().FractionAt(((global::Configuration.TrackerBase) this.GetFacade()).Context().GetTotalBytes());
			case ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType.Repairing:
				return ((object)this.GetContentItems() as global::AnimationData.TimedNode).SetValue(((global::Configuration.TrackerBase) this.GetFacade()).Context().GetTotalBytes());
			// Popup values outside the three cases report full progress.
			default:
				return 1f;
			}
		}

		private object GetRemainingSeconds(object o)
		{
			// With no matching case num stays 0, which gives 0 seconds for any non-negative
			// context value.
			long num = 0L;
			switch (this.Popup)
			{
			case ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType.Constructing:
				num = (o as global::Nodes.MapItem).GetBeginTime();
				break;
			case ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType.Destructing:
				num = (o as global::Nodes.MapItem).GetEndTime();
				break;
			case ApplicationViewMonoBehaviour.DialogueTileObjectPendingBase.PopupType.Repairing:
				// Repairing needs a TimedNode; for any other item the as cast gives null and the
				// call throws.
				num = (o as global::AnimationData.TimedNode).GetParentEndTime();
				break;
			}
			// The difference is read as TimeSpan ticks. A difference of 50,000,000 gives 5
			// seconds, 15,000,000 gives 1.5 truncated to 1, and a time already passed is clamped
			// to 0.
			return (object)(long)new TimeSpan(Math.Max(num - ((global::Configuration.TrackerBase) this.GetFacade()).Context().GetTotalBytes(), 0L)).TotalSeconds;
		}

		/// <summary>
		/// Unity stores enum fields by their integer value, so reordering these members changes
		/// saved Popup selections.
		/// </summary>
		[Serializable]
		public enum PopupType
		{
			Constructing,
			Destructing,
			Repairing,
		}
	}
}
