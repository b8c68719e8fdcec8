/*
 * Holds a pooled EtceteraAndroidManager until Dispose and shares text through the Android plugin's
 * ShareTextWithFlag.
 */
using System;
using Prime31;

#pragma warning disable 1591				// don't require xmldocs
#pragma warning disable 0219				// variable assigned but not used.
#pragma warning disable 0414				// private field assigned but not used.

namespace Hud
{
	public sealed class ShareSender : IDisposable
	{
		private readonly EtceteraAndroidManager manager;

		public void Dispose()
		{
			App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
		}

		public ShareSender()
		{
			this.manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<EtceteraAndroidManager>();
		}

		/// <summary>
		/// Returns true once the request is handed to the plugin on Android, and false on any other
		/// platform without calling it.
		/// </summary>
		public bool Share(string returnValue, string eventName, string message, bool flag)
		{
			if (UnityEngine.RuntimePlatform.Android == UnityEngine.Application.platform)
			{
				FacebookIntegration.AndroidPlugin.ShareTextWithFlag(returnValue, eventName, message, flag);
				return true;
			}

			return false;
		}
	}
}
