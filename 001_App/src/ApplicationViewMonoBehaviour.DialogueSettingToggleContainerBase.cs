/*
 * Binds the UIToggle components under this object to one boolean setting. AssignFacade sets them
 * from the app context value for SettingItem, which must be a boxed bool or the cast throws.
 * OnTrigger writes the current toggle's value back.
 */
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;
using App.Actions;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueSettingToggleContainerBase : LifeViewMonoBehaviour.DialogueBase 
	{
		public System.Action<object, Game2.PayloadEventArgs> OnTriggerEvent;
		public Life.Model.Setting SettingItem;
		
		public override void AssignFacade(ContactPresenter facade)
		{
			base.AssignFacade(facade);
			UnityGameObjectHelper.Call<UIToggle>(this.gameObject, toggle => 
				toggle.value = (bool)GetFacade().AppContext().GetValue(SettingItem), true);
			this.RaiseLoadStarted();
			RaiseLoadCompleted();
		}
		
		public void OnTrigger()
		{
			GetFacade().AppContext().SetValue(SettingItem, UIToggle.current.value);
		}
	}
}
