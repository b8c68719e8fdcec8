/*
 * Asks for text through the Android plugin's ShareLinkDetails call and reports the outcome to an
 * Action<bool, string>. Show passes OnTextEntered and OnCancelled to manager.B. Whichever fires
 * first passes both to manager.b and then reports either true with the text or false with null.
 * Dispose returns the pooled manager and clears the callback.
 */
using System;
using Prime31;

#pragma warning disable 1591				// don't require xmldocs
#pragma warning disable 0219				// variable assigned but not used.
#pragma warning disable 0414				// private field assigned but not used.

namespace Hud
{
	public sealed class EtceteraPromptDialog : IDisposable
	{
		private readonly string title;
		private readonly string message;
		private readonly string placeholder;
		private readonly string defaultText;
		private readonly string positiveButton;
		private readonly string negativeButton;
		private readonly bool option;
		private readonly int maxTextLength;
		private Action<bool, string> resultCallback;
		private EtceteraAndroidManager manager;

		/// <summary>
		/// Uses a maxTextLength of 256 and shifts every argument one place, so returnValue becomes
		/// the title.
		/// </summary>
		public EtceteraPromptDialog(string returnValue, string eventName, string message, string res, string data, string d, bool flag, Action<bool, string> predicate) : this(256, returnValue, eventName, message, res, data, d, flag, predicate)
		{
		}

		public EtceteraPromptDialog(int returnValue, string eventName, string message, string res, string data, string d, string mode, bool flag, Action<bool, string> boolean)
		{
			// A length of zero or less throws ArgumentException before any field is set or a
			// manager is borrowed.
			if (0 >= returnValue)
			{
				throw new ArgumentException("The maxTextLength must be greater than 0!");
			}
			// The remaining parameters map in order to title, message, placeholder, default text,
			// positive label and negative label.
			this.title = eventName;
			this.message = message;
			this.placeholder = res;
			this.defaultText = data;
			this.positiveButton = d;
			this.negativeButton = mode;
			this.option = flag;
			this.maxTextLength = returnValue;
			this.resultCallback = boolean;
			this.manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<EtceteraAndroidManager>();
		}

		public void Dispose()
		{
			App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
			this.resultCallback = null;
		}

		public void Show()
		{
			manager.B(OnTextEntered);
			manager.B(OnCancelled);
			FacebookIntegration.AndroidPlugin.ShareLinkDetails(this.title, this.message, this.placeholder, this.defaultText, this.positiveButton, this.negativeButton);
		}

		private void OnTextEntered(string result)
		{
			// After Dispose the callback is null and the entered text is ignored.
			if (this.resultCallback != null)
			{
				manager.b(OnTextEntered);
				manager.b(OnCancelled);
				this.resultCallback.Invoke(true, result);
			}
		}

		private void OnCancelled()
		{
			manager.b(OnTextEntered);
			manager.b(OnCancelled);
			this.resultCallback.Invoke(false, null);
		}
	}
}
