/*
 * Sends a title, message and button label through the Android plugin's ShareText call while
 * holding a pooled EtceteraAndroidManager. Show passes OnButtonClicked to manager.A. The first
 * click that finds a callback still set passes the handler to manager.a and runs the callback.
 * Dispose returns the manager and clears the callback so later clicks do nothing.
 */
using System;
using Prime31;

#pragma warning disable 1591				// don't require xmldocs
#pragma warning disable 0219				// variable assigned but not used.
#pragma warning disable 0414				// private field assigned but not used.

namespace Hud
{
	public sealed class EtceteraAlert : IDisposable
	{
		private readonly string title;
		private readonly string message;
		private readonly string buttonLabel;
		private Action dismissedCallback;
		private EtceteraAndroidManager manager;

		/// <summary>
		/// Parameters map by position: returnValue is the title, eventName the message and message
		/// the button label.
		/// </summary>
		public EtceteraAlert(string returnValue, string eventName, string message, Action mapAction)
		{
			this.title = returnValue;
			this.message = eventName;
			this.buttonLabel = message;
			this.dismissedCallback = mapAction;
			this.manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<EtceteraAndroidManager>();
		}

		public void Dispose()
		{
			App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
			this.dismissedCallback = null;
		}

		public void Show()
		{
			manager.A(OnButtonClicked);
			FacebookIntegration.AndroidPlugin.ShareText(title, this.message, this.buttonLabel);
		}

		private void OnButtonClicked(string obj)
		{
			if (this.dismissedCallback != null)
			{
				manager.a(OnButtonClicked);
				this.dismissedCallback.Invoke();
			}
		}
	}
}
