/*
 * Forwards share or alert text to a Java helper object on Android and does nothing on other
 * platforms. The static constructor fetches the helper once through its getInstance method; off
 * Android it stays null and every send returns before touching it. SendText and
 * SendTextWithSubject fill the missing trailing strings with empty ones and funnel into
 * SendWithExtras.
 */
using UnityEngine;

#pragma warning disable 1591				// don't require xmldocs
#pragma warning disable 0219				// variable assigned but not used.
#pragma warning disable 0414				// private field assigned but not used.

namespace Hud
{
	public class ShareBridge
	{
		private static AndroidJavaObject helper;

		static ShareBridge()
		{
			if (RuntimePlatform.Android != Application.platform)
			{
				return;
			}
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.obdatra.tapzi.BadgeHelper"))
			{
				helper = androidJavaClass.CallStatic<AndroidJavaObject>("getInstance", new object[0]);
			}
		}

		public static void SendText(string badgeCount, string mediaId, bool asyncWordSearch, string creative)
		{
			ShareBridge.SendTextWithSubject(badgeCount, mediaId, asyncWordSearch, creative, string.Empty);
		}

		public static void SendTextWithSubject(string badgeCount, string mediaId, bool asyncWordSearch, string creative, string searchText)
		{
			ShareBridge.SendWithExtras(badgeCount, mediaId, asyncWordSearch, creative, searchText, string.Empty);
		}

		public static void SendWithExtras(string badgeCount, string mediaId, bool asyncWordSearch, string creative, string searchText, string mode)
		{
			if (RuntimePlatform.Android != Application.platform)
			{
				return;
			}
			// Arguments go to the Java method in this fixed order, six in all.
			helper.Call("sendBadgeCountChangedEvent", new object[] { badgeCount, mediaId, asyncWordSearch, creative, searchText, mode });
		}
	}
}
