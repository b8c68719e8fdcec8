using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;
using App.Actions;

public partial class ApplicationViewMonoBehaviour
{
	/// <summary>
	/// Dialogue setting checkbox string container base.
	/// </summary>
	public abstract class DialogueSettingCheckboxStringContainerBase : 
		DialogueSettingCheckboxContainerBase
	{
		/// <summary>
		/// The label restart.
		/// </summary>
		public UILabel LabelRestart;

		/// <summary>
		/// Assigns the specified facade.
		/// </summary>
		/// <param name="facade">Facade.</param>
		public override void AssignFacade(ContactPresenter facade)
		{
			base.AssignFacade(facade);
			// The stored value must be a string or the cast throws. Only the checkbox whose
			// StringValue equals it is checked, and each checkbox needs a UIToggle.
			string settingValue = (string)GetFacade().AppContext().GetValue(SettingItem);
			UnityGameObjectHelper.Call<DialogueSettingCheckboxItemBase>(this.gameObject, 
				checkbox => checkbox.GetComponent<UIToggle>().value = string.Equals(checkbox.StringValue, settingValue), true);
			this.RaiseLoadStarted();
			RaiseLoadCompleted();
		}
		
		/// <summary>
		/// Applies the specified checkbox.
		/// </summary>
		/// <param name="checkbox">Checkbox.</param>
		internal override void ApplyItem(DialogueSettingCheckboxItemBase checkbox)
		{
			GetFacade().AppContext().SetValue(SettingItem, checkbox.StringValue);
			// The setting is stored first; the label update only reflects the new choice.
			this.UpdateRestartLabel(checkbox.StringValue, checkbox.RestartMessage);
		}

		/// <summary>
		/// Updates the restart label.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="restartMessage">Restart message.</param>
		private void UpdateRestartLabel(string value, string restartMessage)
		{
			if(null != this.LabelRestart)
			{
				// Only the first two characters are compared, so "abcd" is checked as "ab". A
				// value shorter than two characters throws in Substring.
				this.LabelRestart.text = ((((Configuration.TrackerBase)GetFacade()).Cache().GetTwoLetterLanguage() == value.Substring(0, 2))) ? string.Empty : restartMessage;
			}
		}
	}
}
