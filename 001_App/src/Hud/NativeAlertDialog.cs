/*
 * Shows an Android alert through ShareBridge.SendWithExtras and maps the pressed button back to an
 * AlertResult. Show attaches OnButtonClicked and OnCancelled to the pooled
 * NativeUtilsAndroidManager only when a callback is given, and whichever fires first detaches
 * both. Dispose returns the manager and clears the callback.
 */
using System;
using Prime31;

#pragma warning disable 1591				// don't require xmldocs
#pragma warning disable 0219				// variable assigned but not used.
#pragma warning disable 0414				// private field assigned but not used.

namespace Hud
{
	public sealed class NativeAlertDialog : IDisposable
	{
		private readonly string title;
		private readonly string message;
		private readonly bool cancelable;
		private readonly string positiveButton;
		private readonly string negativeButton;
		private readonly string neutralButton;
		private Action<AlertResult> resultCallback;
		private NativeUtilsAndroidManager manager;

		/// <summary>
		/// Negative and neutral button labels default to empty strings.
		/// </summary>
		public NativeAlertDialog(string returnValue, string versionControlName, bool forceCheck, string label, Action<AlertResult> rtnValue) : this(returnValue, versionControlName, forceCheck, label, string.Empty, string.Empty, rtnValue)
		{
		}

		/// <summary>
		/// Neutral label defaults to an empty string.
		/// </summary>
		public NativeAlertDialog(string returnValue, string versionControlName, bool packageCheckbox, string first, string third, Action<AlertResult> action) : this(returnValue, versionControlName, packageCheckbox, first, third, string.Empty, action)
		{
		}

		public NativeAlertDialog(string returnValue, string versionControlName, bool packageCheckbox, string first, string third, string mode, Action<AlertResult> action)
		{
			this.title = returnValue;
			this.message = versionControlName;
			this.cancelable = packageCheckbox;
			this.positiveButton = first;
			this.negativeButton = third;
			this.neutralButton = mode;
			this.resultCallback = action;
			this.manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<NativeUtilsAndroidManager>();
		}

		public void Dispose()
		{
			App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
			this.resultCallback = null;
		}

		public void Show()
		{
			if (this.resultCallback != null)
			{
				manager.AddButtonClickedListener(OnButtonClicked);
				manager.AddCancelListener(OnCancelled);
			}
			// Sent even when no callback is set, in which case the result goes nowhere.
			ShareBridge.SendWithExtras(this.title, this.message, this.cancelable, this.positiveButton, negativeButton, this.neutralButton);
		}

		private void OnButtonClicked(string title)
		{
			if (this.resultCallback != null)
			{
				manager.RemoveButtonClickedListener(OnButtonClicked);
				manager.RemoveCancelListener(OnCancelled);
				// Labels are compared exactly and in order. With labels OK, Cancel and Later, a
				// click on Cancel gives Negative and any unmatched text gives Neutral; if the
				// positive and negative labels are equal, Positive wins.
				if (string.Equals(title, this.positiveButton))
				{
					this.resultCallback.Invoke(AlertResult.Positive);
					return;
				}
				if (string.Equals(title, this.negativeButton))
				{
					this.resultCallback.Invoke(AlertResult.Negative);
					return;
				}
				this.resultCallback.Invoke(AlertResult.Neutral);
			}
		}

		/// <summary>
		/// Cancelling detaches both listeners without calling the callback, so the caller gets no
		/// AlertResult.
		/// </summary>
		private void OnCancelled()
		{
			manager.RemoveButtonClickedListener(OnButtonClicked);
			manager.RemoveCancelListener(OnCancelled);
		}

		public enum AlertResult
		{
			Positive,
			Negative,
			Neutral
		}
	}
}
