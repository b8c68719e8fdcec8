/*
 * Drives a settings dialogue built from seven window objects, of which ShowWindow activates the
 * requested one and deactivates the others in windowList. Each public method declared with new
 * hides the DialogueBase method of the same name and switches to one window. Two of them first
 * empty the label text of every UIInput in their window. AssignFacade collects the scroll views
 * once, fills windowList and passes the facade to the toggle and checkbox setting containers
 * underneath. It raises both load events through base, because RaiseLoadStarted and
 * RaiseLoadCompleted are hidden here by window switches.
 */
using System.Collections.Generic;
using Life.Unity.Model;
using UnityEngine;
using Life.Unity.Utility;
using App.Actions;

public partial class ApplicationViewMonoBehaviour
{
	public abstract class DialogueSettingBase : LifeViewMonoBehaviour.DialogueBase
	{
		public GameObject WindowOverview;
		public GameObject WindowCodeInput;
		public GameObject WindowCodeInputWaiting;
		public GameObject WindowCodeInputFailed;
		public GameObject WindowSupportOptions;
		public GameObject WindowBackupOptions;
		public GameObject WindowImprint;
		public GameObject[] ObjectsSetupImprint;
		readonly List<GameObject> windowList = new List<GameObject>();
		IEnumerable<UnityUIHelper.ResetScrollViewHelper> scrollHelpers;

		public override void AssignFacade(ContactPresenter facade)
		{
			// Scroll views are gathered on the first assignment only and reused by every later
			// ShowWindow.
			if(null == scrollHelpers)
			{
				scrollHelpers = UnityUIHelper.ResetScrollViewHelper.CollectScrollViews(gameObject, true);
			}
			base.AssignFacade(facade);
			windowList.Add(WindowOverview);
			windowList.Add(WindowCodeInput);
			windowList.Add(WindowCodeInputWaiting);
			windowList.Add(WindowCodeInputFailed);
			windowList.Add(WindowSupportOptions);
			windowList.Add(WindowBackupOptions);
			windowList.Add(WindowImprint);
			UnityGameObjectHelper.Call<DialogueSettingToggleContainerBase>(this.gameObject, 
				setting => setting.AssignFacade(facade), true);
			UnityGameObjectHelper.Call<DialogueSettingCheckboxContainerBase>(this.gameObject, 
				setting => setting.AssignFacade(facade), true);
			base.RaiseLoadStarted();
			base.RaiseLoadCompleted();
		}

		public void ApplyImprintSettings(Views.DialogueSettingPresenter.DialogueSettingOptions options)
		{
			foreach(GameObject obj in ObjectsSetupImprint)
			{
				// Every object in ObjectsSetupImprint takes the same active state,
				// options.isEnabled.
				obj.SetActive(options.isEnabled);
			}
		}

		public override void ReleaseChildren()
		{
			base.ReleaseChildren();
		}

		/// <summary>
		/// Shows the overview.
		/// </summary>
		public new void GetContentItems()
		{
			this.ShowWindow(WindowOverview);
		}

		/// <summary>
		/// Shows the code input.
		/// </summary>
		public new void GetChildDialogues()
		{
			foreach(UIInput label in UnityGameObjectHelper.FindComponentsRecursively<UIInput>(WindowCodeInput, true))
			{
				// The shown text of each UIInput under the window is emptied before the window
				// appears.
				label.label.text = string.Empty;
			}
			this.ShowWindow(WindowCodeInput);
		}

		/// <summary>
		/// Shows the code input waiting.
		/// </summary>
		public new void GetCategoryDefinitions()
		{
			this.ShowWindow(WindowCodeInputWaiting);
		}

		/// <summary>
		/// Shows the support options.
		/// </summary>
		public new void ProcessChildren()
		{
			this.ShowWindow(WindowSupportOptions);
		}

		/// <summary>
		/// Shows the backup options.
		/// </summary>
		public new void RaiseLoadStarted()
		{
			this.ShowWindow(WindowBackupOptions);
		}

		/// <summary>
		/// Shows the imprint.
		/// </summary>
		public new void RaiseLoadCompleted()
		{
			this.ShowWindow(WindowImprint);
		}

		/// <summary>
		/// Shows the code input failed.
		/// </summary>
		public new void OnLoadFinishing()
		{
			foreach(UIInput label in UnityGameObjectHelper.FindComponentsRecursively<UIInput>(WindowCodeInputFailed, true))
			{
				label.label.text = string.Empty;
			}
			this.ShowWindow(WindowCodeInputFailed);
		}

		/// <summary>
		/// Setups the window.
		/// </summary>
		/// <param name="window">Window.</param>
		private void ShowWindow(GameObject window)
		{
			foreach(GameObject obj in windowList)
			{
				// After the switch, every collected scroll view is reset.
				obj.SetActive(obj == window);
			}
			UnityUIHelper.ResetScrollViewHelper.ResetScrollViewHelpers(scrollHelpers);
		}
	}
}
