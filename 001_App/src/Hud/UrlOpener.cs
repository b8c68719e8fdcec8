using System;
using Prime31;

#pragma warning disable 1591				// don't require xmldocs
#pragma warning disable 0219				// variable assigned but not used.
#pragma warning disable 0414				// private field assigned but not used.

namespace Hud
{
	public sealed class UrlOpener : IDisposable
	{
		private readonly EtceteraAndroidManager manager;

		public void Dispose()
		{
			App.Threading.SharedComponentPool.GetInstance().ReleaseComponent(manager);
		}

		public UrlOpener(bool enableFacebookLike)
		{
			this.manager = App.Threading.SharedComponentPool.GetInstance().GetComponent<EtceteraAndroidManager>();
		}

		public bool OpenUrl(string url)
		{
			// Returns false without doing anything off Android or for a null or empty URL; every
			// other call returns true.
			if (UnityEngine.RuntimePlatform.Android == UnityEngine.Application.platform && !string.IsNullOrEmpty(url))
			{
				if (url.Contains("?v="))
				{
					var sb = new System.Text.StringBuilder(url);
					sb.Replace("http://goo.gl/", "market://");
					sb.Replace("https://goo.gl/", "market://");
					sb.Replace("http://", "market://");
					sb.Replace("https://", "market://");
					url = sb.ToString();
				}
				else if (url.Contains("/arcade/store/"))
				{
					var sb = new System.Text.StringBuilder(url);
					sb.Replace("http://", "market://");
					sb.Replace("https://", "market://");
					url = sb.ToString();
				}

				if (url.StartsWith("market://") || url.StartsWith("amzn://"))
				{
					using (var androidCall = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					using (var ac = androidCall.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
					using (var intent = new UnityEngine.AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW"))
					{
						using (var uriClass = new UnityEngine.AndroidJavaClass("android.net.Uri"))
						{
							intent.Call<UnityEngine.AndroidJavaObject>("setData", uriClass.CallStatic<UnityEngine.AndroidJavaObject>("parse", url));
							ac.Call("startActivity", intent);
						}
					}
				}
				else
				{
					FacebookIntegration.AndroidPlugin.LogEvent(url);
				}

				return true;
			}

			return false;
		}
	}
}
