/*
 * One checkbox option carrying StringValue and RestartMessage. OnTrigger forwards this item to
 * Parent.ApplyItem only when Parent is set and the current UIToggle is on, so turning a toggle off
 * stores nothing.
 */
using Life.Unity.Model;
using UnityEngine;
using App.Actions;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueSettingCheckboxItemBase : LifeViewMonoBehaviour.DialogueBase
	{
		public string StringValue;
		public string RestartMessage;
		public DialogueSettingCheckboxContainerBase Parent;

		public override void AssignFacade(ContactPresenter facade)
		{
			base.AssignFacade(facade);
			this.RaiseLoadStarted();
			RaiseLoadCompleted();
		}

		public void OnTrigger()
		{
			if((null != this.Parent) && (UIToggle.current.value))
			{
				this.Parent.ApplyItem(this); 
			}
		}
	}
}
