/*
 * Base for a checkbox group bound to one SettingItem. A DialogueSettingCheckboxItemBase calls
 * ApplyItem on its Parent when its toggle turns on, and subclasses decide how that choice is
 * stored.
 */
using System;
using Life.Unity.Model;
using UnityEngine;
using App.Actions;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueSettingCheckboxContainerBase : LifeViewMonoBehaviour.DialogueBase
	{
		public System.Action<object, Game2.PayloadEventArgs> OnTriggerEvent;
		public Life.Model.Setting SettingItem;
		
		public override void AssignFacade(ContactPresenter facade)
		{
			base.AssignFacade(facade);
		}
		
		internal abstract void ApplyItem(DialogueSettingCheckboxItemBase checkbox);
	}
}
